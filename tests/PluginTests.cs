namespace plugin_gestaoiss.Tests {
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Xml.Serialization;
    using nfsetipos;
    using Xunit;

    /// <summary>
    /// The plug-in as the integrator holds it, its queries going to the stand-in web service; all in one class,
    /// since they share the configurator's file and the log in the working directory.
    /// </summary>
    public partial class PluginTests {
        /// <summary>
        /// Configurator lines begin with this CNPJ so that their settings apply to this provider.
        /// </summary>
        const string CNPJ = "11222333000181";
        /// <summary>
        /// Used as both the provider's and the service's municipality, which gives the
        /// same-municipality case.
        /// </summary>
        const int MUNICIPIO = 4115200;
        /// <summary>
        /// Static initialization runs Inicia once, so every test shares one service and one port.
        /// </summary>
        static readonly string URL = "http://127.0.0.1:" + Inicia() + "/";

        /// <summary>
        /// plugin is used only through the interface, while conversor is the concrete class so the
        /// Converte* methods can be called directly.
        /// </summary>
        readonly nfsecomum.IPluginSolucao plugin = new plugins.plugin_gestaoiss();
        readonly plugins.plugin_gestaoiss conversor = new plugins.plugin_gestaoiss();

        /// <summary>
        /// xUnit creates an instance for each test, so writing an empty configurator here drops
        /// settings a previous test wrote.
        /// </summary>
        public PluginTests() {
            Configura();
        }

        static int PortaLivre() {
            // Binding port 0 lets the OS choose a free port, which is read back and then released
            // so a server can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }

        static int Inicia() {
            int porta = PortaLivre();
            // The service instance is not stored; only its port is needed to build URL.
            new servico_nfse.ServicoNfse(porta, "notas.xml");
            return porta;
        }

        static void Configura(params string[] linhas) {
            // Overwrites the whole file, so each call replaces earlier settings. With no lines the
            // file is left empty.
            File.WriteAllLines(Funcoes.FunGenericas.CONFIGURADOR, linhas);
        }

        /// <summary>A service that answers its one request with this ABRASF text, escaped in a SOAP 1.2 envelope.</summary>
        static string Responde(string operacao, string abrasf) {
            // Each call listens on its own free port.
            string url = "http://127.0.0.1:" + PortaLivre() + "/";
            HttpListener ouvinte = new HttpListener();
            ouvinte.Prefixes.Add(url);
            ouvinte.Start();
            // The callback serves exactly one request and then closes the listener, so the
            // returned URL works for a single call. The ABRASF text is escaped and placed as text
            // inside outputXML of the operation's Response element.
            ouvinte.BeginGetContext(r => {
                HttpListenerContext c = ouvinte.EndGetContext(r);
                byte[] corpo = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Body><" + operacao
                    + "Response xmlns=\"http://nfse.abrasf.org.br\"><outputXML>" + abrasf.Replace("<", "&lt;").Replace(">", "&gt;")
                    + "</outputXML></" + operacao + "Response></soap:Body></soap:Envelope>");
                // Echoes the request's media type without its parameters. For example,
                // "application/soap+xml; charset=utf-8" becomes "application/soap+xml".
                c.Response.ContentType = c.Request.ContentType.Split(';')[0];
                c.Response.ContentLength64 = corpo.Length;
                c.Response.OutputStream.Write(corpo, 0, corpo.Length);
                c.Response.Close();
                ouvinte.Close();
            }, null);
            return url;
        }

        static T Le<T>(string xml) {
            // Removes this exact UTF-8 declaration, which the plug-in's answers begin with, before
            // deserializing into T.
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "")));
        }

        static string Log(Action acao) {
            // Takes the log's length before the action and returns only the text after it. If the
            // file doesn't exist yet, the whole file is returned.
            long antes = File.Exists(nfsecomum.Log.ARQUIVO) ? new FileInfo(nfsecomum.Log.ARQUIVO).Length : 0;
            acao();
            return File.ReadAllText(nfsecomum.Log.ARQUIVO).Substring((int)antes);
        }

        static tcIdentificacaoPrestador Prestador() {
            return new tcIdentificacaoPrestador { CpfCnpj = new tcCpfCnpj { Item = CNPJ, ItemElementName = ItemChoiceType.Cnpj }, InscricaoMunicipal = "12345" };
        }

        string ConsultaLote(string protocolo, string url = null) {
            string resposta = null;
            plugin.BeltaroConsultarLoteRps(new BeltaroConsultarLoteRpsEnvio { ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio { Prestador = Prestador(), Protocolo = protocolo } }, url ?? URL, null, ref resposta);
            return resposta;
        }

        string ConsultaRps(string numero, string url = null) {
            string resposta = null;
            plugin.BeltaroConsultarNfseRps(new BeltaroConsultarNfseRpsEnvio { ConsultarNfseRpsEnvio = new ConsultarNfseRpsEnvio { Prestador = Prestador(), IdentificacaoRps = new tcIdentificacaoRps { Numero = numero, Serie = "A", Tipo = 1 } } }, url ?? URL, null, ref resposta);
            return resposta;
        }

        string ConsultaFaixa(string inicial, string final, string url = null) {
            string resposta = null;
            plugin.BeltaroConsultarNfse(new BeltaroConsultarNfseEnvio { ConsultarNfseFaixaEnvio = new ConsultarNfseFaixaEnvio { Prestador = Prestador(), Faixa = new ConsultarNfseFaixaEnvioFaixa { NumeroNfseInicial = inicial, NumeroNfseFinal = final }, Pagina = "1" } }, url ?? URL, null, ref resposta);
            return resposta;
        }

        static int Conta(string texto, string parte) {
            // Splitting on parte gives one piece more than the number of matches. For example,
            // "a<b<" split on "<" gives 3 pieces, so the count is 2.
            return texto.Split(new[] { parte }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void Versao_E_RetornaURLs() {
            string versao = null, producao = null, homologacao = null;
            plugin.Versao(ref versao);
            plugin.RetornaURLs(ref producao, ref homologacao);
            Assert.Equal("4", versao);
            Assert.Equal("https://MUNICIPIOUF.gestaoiss.com.br/ws/nfse.wsdl", producao);
            Assert.Equal("https://homologacao.gestaoiss.com.br/ws/nfse.wsdl", homologacao);
        }

        [Fact]
        public void EnviarLoteRpsSincrono_NaoEOferecido() {
            string resposta = null;
            // The synchronous send is expected to throw with the method's name in the message.
            Exception e = Assert.ThrowsAny<Exception>(() => plugin.BeltaroEnviarLoteRpsSincrono(Lote(), URL, null, 1, 0, ref resposta));
            Assert.Contains("BeltaroEnviarLoteRpsSincrono", e.Message);
        }

        [Fact]
        public void ConsultarLoteRps_LoteProcessado() {
            // Protocol 1001 is a processed lot with two notes. Conta counts the "<CompNfse "
            // opening tags.
            string resposta = ConsultaLote("1001");
            Assert.Contains("<Situacao>4</Situacao><ListaNfse><CompNfse", resposta);
            Assert.Equal(2, Conta(resposta, "<CompNfse "));
        }

        [Fact]
        public void ConsultarLoteRps_Situacao2ParaE178_3ParaOutroCodigo_E99SemLeitura_CorrecaoSoQuandoVeio() {
            // Protocol 1002 answers E178, which is expected to become Situacao 2 and to keep a
            // Correcao element.
            string naoProcessado = ConsultaLote("1002");
            Assert.Contains("<Situacao>2</Situacao>", naoProcessado);
            Assert.Contains("<Codigo>E178</Codigo>", naoProcessado);
            Assert.Contains("<Correcao>", naoProcessado);
            // The unknown protocol 9999 is expected to give Situacao 3.
            Assert.Contains("<Situacao>3</Situacao>", ConsultaLote("9999"));

            // A message without Correcao must come out without an empty Correcao element.
            string semCorrecao = ConsultaLote("1", Responde("ConsultarLoteRps", "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>Falha</Mensagem></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>"));
            Assert.Contains("<MensagemRetorno><Codigo>E10</Codigo><Mensagem>Falha</Mensagem></MensagemRetorno>", semCorrecao);

            // A Situacao 1 reply with no messages is expected to be rewritten as Situacao 3 with
            // code E99.
            string semCodigo = ConsultaLote("1", Responde("ConsultarLoteRps", "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>1</Situacao></ConsultarLoteRpsResposta>"));
            Assert.Contains("<Situacao>3</Situacao>", semCodigo);
            Assert.Contains("<Codigo>E99</Codigo>", semCodigo);
        }

        [Fact]
        public void ConsultarNfseRps_RpsEmitido() {
            string resposta = ConsultaRps("10");
            // The declaration must be followed directly by the root element, with no line break in
            // between.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ConsultarNfseRpsResposta", resposta);
            Assert.Contains("<InfNfse Id=\"Nfse1\">", resposta);
            Assert.Equal(1, Conta(resposta, "<CompNfse "));
        }

        [Fact]
        public void ConsultarNfseRps_ListaDeMensagens_TambemSemCorrecao() {
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E92</Codigo>", ConsultaRps("99"));
            string semCorrecao = ConsultaRps("99", Responde("ConsultarNfsePorRps", "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>Falha</Mensagem></MensagemRetorno></ListaMensagemRetorno></ConsultarNfseRpsResposta>"));
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>Falha</Mensagem></MensagemRetorno></ListaMensagemRetorno>", semCorrecao);
        }

        [Fact]
        public void ConsultarNfse_Faixa() {
            string resposta = ConsultaFaixa("1", "1");
            // The root element must carry the ABRASF namespace, with ListaNfse as its first child.
            Assert.Contains("<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaNfse><CompNfse", resposta);
            Assert.Equal(1, Conta(resposta, "<CompNfse "));
        }

        [Fact]
        public void ConsultarNfse_ListaDeMensagens_TambemSemCorrecao() {
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E161</Codigo>", ConsultaFaixa("5", "9"));
            string semCorrecao = ConsultaFaixa("5", "9", Responde("ConsultarNfsePorFaixa", "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>Falha</Mensagem></MensagemRetorno></ListaMensagemRetorno></ConsultarNfseFaixaResposta>"));
            Assert.Contains("<ListaMensagemRetorno><MensagemRetorno><Codigo>E10</Codigo><Mensagem>Falha</Mensagem></MensagemRetorno></ListaMensagemRetorno>", semCorrecao);
        }

        [Fact]
        public void Transmite_AplicaTimeoutSoAcimaDe100Segundos() {
            // The Timeout setting is in seconds and is logged in milliseconds: 180 replaces 100000
            // with 180000. The value 100 is expected to log no change, so only values above 100
            // seconds are applied.
            Configura(CNPJ + ";Timeout;180");
            Assert.Contains("Timeout alterado de 100000 para: 180000", Log(() => ConsultaLote("1001")));
            Configura(CNPJ + ";Timeout;100");
            Assert.DoesNotContain("Timeout alterado", Log(() => ConsultaLote("1001")));
        }
    }
}
