// Stand-in for the municipal NFS-e web service (ABRASF 2.02 over SOAP 1.2), which can't be had here.
// It listens on 127.0.0.1 and answers ConsultarLoteRps, ConsultarNfsePorRps and ConsultarNfsePorFaixa
// from its store, the file notas.xml: NFS-e that it has issued (CompNfse), grouped in lots by protocol,
// and lots received but not yet processed (a lot with no CompNfse).
namespace servico_nfse {
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;

    public class ServicoNfse {
        static readonly XNamespace NS = "http://www.abrasf.org.br/nfse.xsd";
        static readonly XNamespace WS = "http://nfse.abrasf.org.br";
        static readonly XNamespace SOAP = "http://www.w3.org/2003/05/soap-envelope";

        readonly XElement notas;
        readonly HttpListener ouvinte = new HttpListener();

        /// <summary>Starts answering on http://127.0.0.1:porta/ from the store in the file arquivo.</summary>
        public ServicoNfse(int porta, string arquivo) {
            notas = XElement.Load(arquivo);
            ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            ouvinte.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        /// <summary>servico_nfse.exe porta [notas.xml]</summary>
        static void Main(string[] args) {
            string arquivo = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notas.xml");
            new ServicoNfse(int.Parse(args[0]), arquivo);
            Console.WriteLine("Serviço NFS-e em http://127.0.0.1:" + args[0] + "/ com " + arquivo);
            Thread.Sleep(Timeout.Infinite);
        }

        void Atende() {
            while (ouvinte.IsListening) {
                HttpListenerContext contexto = ouvinte.GetContext();
                byte[] corpo;
                try {
                    string pedido = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    corpo = Encoding.UTF8.GetBytes(Responde(pedido));
                    contexto.Response.ContentType = (contexto.Request.ContentType ?? "text/xml").Split(';')[0] + "; charset=utf-8";
                }
                catch (Exception e) {
                    contexto.Response.StatusCode = 500;
                    corpo = Encoding.UTF8.GetBytes(e.Message);
                }
                contexto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                contexto.Response.Close();
            }
        }

        /// <summary>Answers one SOAP envelope: the ABRASF answer escaped in outputXML.</summary>
        string Responde(string envelope) {
            XElement operacao = XDocument.Parse(envelope).Root.Element(SOAP + "Body").Elements().First();
            string dados = operacao.Elements().First(e => e.Name.LocalName == "nfseDadosMsg").Value;
            XElement pedido = XElement.Parse(dados.Trim('\uFEFF', ' ', '\r', '\n', '\t'));
            string prestador = Chave(pedido.Element(NS + "Prestador"));

            XElement resposta;
            // Only these three consultations are answered. Sending a lot or cancelling a note,
            // which an ABRASF 2.02 service also accepts, reaches the default and comes back as
            // HTTP 500 with the bare message.
            switch (operacao.Name.LocalName) {
                case "ConsultarLoteRpsRequest":
                    XElement lote = notas.Elements(NS + "Lote").FirstOrDefault(l => (string)l.Attribute("Protocolo") == (string)pedido.Element(NS + "Protocolo") && Chave(l.Element(NS + "Prestador")) == prestador);
                    if (lote == null) {
                        resposta = new XElement(NS + "ConsultarLoteRpsResposta", new XElement(NS + "Situacao", 1),
                            Mensagem("E86", "Protocolo não encontrado para este prestador.", "Informe o protocolo recebido no envio do lote."));
                    }
                    else if (!lote.Elements(NS + "CompNfse").Any()) {
                        resposta = new XElement(NS + "ConsultarLoteRpsResposta", new XElement(NS + "Situacao", 2),
                            Mensagem("E178", "Lote ainda não processado.", "Aguarde o processamento e consulte novamente."));
                    }
                    else {
                        resposta = new XElement(NS + "ConsultarLoteRpsResposta", new XElement(NS + "Situacao", 4),
                            new XElement(NS + "ListaNfse", lote.Elements(NS + "CompNfse")));
                    }
                    break;
                case "ConsultarNfsePorRpsRequest":
                    string rps = Chave(pedido.Element(NS + "IdentificacaoRps"));
                    XElement nota = Emitidas(prestador).FirstOrDefault(c => Chave(c.Descendants(NS + "IdentificacaoRps").First()) == rps);
                    resposta = new XElement(NS + "ConsultarNfseRpsResposta", nota != null ? nota
                        : Mensagem("E92", "RPS não encontrado para este prestador.", "Confira número, série e tipo do RPS."));
                    break;
                // This stub never reads Pagina and returns every match in the range at once,
                // whereas an ABRASF 2.02 service answers the range page by page.
                case "ConsultarNfsePorFaixaRequest":
                    XElement faixa = pedido.Element(NS + "Faixa");
                    long inicial = (long)faixa.Element(NS + "NumeroNfseInicial"), final = (long)faixa.Element(NS + "NumeroNfseFinal");
                    XElement[] encontradas = Emitidas(prestador).Where(c => {
                        long numero = (long)c.Element(NS + "Nfse").Element(NS + "InfNfse").Element(NS + "Numero");
                        return numero >= inicial && numero <= final;
                    }).ToArray();
                    resposta = new XElement(NS + "ConsultarNfseFaixaResposta", encontradas.Length > 0 ? new XElement(NS + "ListaNfse", encontradas)
                        : Mensagem("E161", "Nenhuma NFS-e na faixa informada.", "Confira a faixa de números."));
                    break;
                default:
                    throw new InvalidOperationException("Operação desconhecida: " + operacao.Name.LocalName);
            }
            return new XElement(SOAP + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SOAP),
                new XElement(SOAP + "Body",
                    new XElement(WS + operacao.Name.LocalName.Replace("Request", "Response"),
                        new XElement(WS + "outputXML", resposta.ToString(SaveOptions.DisableFormatting))))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The provider's issued NFS-e, known by the Prestador of their declaration.</summary>
        System.Collections.Generic.IEnumerable<XElement> Emitidas(string prestador) {
            return notas.Descendants(NS + "CompNfse").Where(c => Chave(c.Descendants(NS + "InfDeclaracaoPrestacaoServico").First().Element(NS + "Prestador")) == prestador);
        }

        /// <summary>The values of an element's children, such as CpfCnpj and InscricaoMunicipal, or Numero, Serie and Tipo.</summary>
        static string Chave(XElement elemento) {
            return elemento == null ? "" : string.Join("|", elemento.Elements().Select(e => e.Value.Trim()));
        }

        static XElement Mensagem(string codigo, string mensagem, string correcao) {
            return new XElement(NS + "ListaMensagemRetorno", new XElement(NS + "MensagemRetorno",
                new XElement(NS + "Codigo", codigo), new XElement(NS + "Mensagem", mensagem), new XElement(NS + "Correcao", correcao)));
        }
    }
}
