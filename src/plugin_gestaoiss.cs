/*
 * Adapts the program's generic NFS-e types (nfsetipos) to the GestaoISS form of the ABRASF 2.02
 * layout (nfse_gestaoiss) and talks to its web service. Each query method converts its input with
 * a Converte*Envio method and serializes it with XmlSerializer. It then sends it either through
 * Transmite, as a SOAP 1.2 envelope, or through the generated proxy_gestaoiss client. It rebuilds
 * an answer string in the ABRASF namespace from the reply and returns it through ref resposta.
 * Faults while reading the reply become an E99 message, but errors in conversion, serialization or
 * sending reach the caller. Transmite changes the static ServicePointManager settings on each
 * call, so they apply to the whole process.
 */
namespace plugins {
    using System;
    using System.Text;

    using nfsetipos;


    /// <summary>
    /// Plugin entry point for the GestaoISS service, reached by the host through
    /// nfsecomum.IPluginSolucao. It has no instance fields. Everything a call needs comes from its
    /// arguments, from the constants below and from configurator values read through
    /// Funcoes.FunGenericas.BuscaComplementosConfigurador, which are keyed by the provider's
    /// CpfCnpj.
    /// </summary>
    public class plugin_gestaoiss : nfsecomum.IPluginSolucao {

        /// <summary>
        /// Plugin interface version that Versao hands to the host.
        /// </summary>
        private const string VERSAONOVA = "4";
        private const string VERSAO = "v4 26/01/2024";
        /// <summary>
        /// Default namespace written on the root element of every answer built by the three query
        /// methods. It is the same xmlns used inside CABECALHO, so requests and rebuilt answers
        /// share one namespace.
        /// </summary>
        private const string NAMESPACE = "http://www.abrasf.org.br/nfse.xsd";
        private const string PLUGIN = "plugin_gestaoiss";
        /// <summary>
        /// The same 2.02 header goes into nfseCabecMsg in Transmite and is passed as the first
        /// proxy argument in BeltaroConsultarNfse.
        /// </summary>
        private const string CABECALHO = "<cabecalho xmlns=\"http://www.abrasf.org.br/nfse.xsd\" versao=\"2.02\"><versaoDados>2.02</versaoDados></cabecalho>";
        private static System.Net.Security.RemoteCertificateValidationCallback validacaoCertificado;


        /// <summary>
        /// Writes the value of VERSAONOVA into the caller's variable; nothing else is read or
        /// changed.
        /// </summary>
        public void Versao(ref string versao) {
            versao = VERSAONOVA;
        }

        /// <summary>
        /// Gives the production and homologation WSDL addresses through the two ref parameters. The
        /// query methods below do not read these; they send to whatever url the caller passes in.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao) {
            producao = "https://MUNICIPIOUF.gestaoiss.com.br/ws/nfse.wsdl";
            homologacao = "https://homologacao.gestaoiss.com.br/ws/nfse.wsdl";
        }

        /// <summary>
        /// Logs the subject name of the server certificate and accepts it only when the TLS
        /// handshake reported no policy errors. A name mismatch or an untrusted chain therefore
        /// rejects the connection. Its signature matches RemoteCertificateValidationCallback.
        /// </summary>
        static bool ValidaCertificado(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) {
            // só para depuração
            nfsecomum.Log.WriteLine("Validando certificado: " + certificate.GetName());
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public void BeltaroEnviarLoteRpsSincrono(nfsetipos.BeltaroEnviarLoteRpsEnvio envio,
                                              string url,
                                              System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
                                              int tentativas,
                                              int intervalo,
                                              ref string resposta) {
            nfsecomum.Rotinas.OperacaoNaoImplementada("BeltaroEnviarLoteRpsSincrono");
        }

        /// <summary>
        /// Queries a lot by its protocol. The request comes from ConverteConsultarLoteRpsEnvio and
        /// is sent by Transmite as ConsultarLoteRpsRequest. The reply is rewritten as a
        /// ConsultarLoteRpsResposta in NAMESPACE: Situacao 4 with ListaNfse when notes came back,
        /// otherwise Situacao 2 or 3 with the service's messages. The provider's CpfCnpj serves
        /// twice, to read the configurator timeout inside Transmite and to build the note list.
        /// </summary>
        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio,
                                         string url,
                                         System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
                                         ref string resposta) {

            nfsecomum.Log.WriteLine("plugin_gestaoiss BeltaroConsultarLoteRps v4 26/01/2024");
            // transforma do XML TIPOS no XML GESTAOISS
            var Env1 = ConverteConsultarLoteRpsEnvio(envio);

            // gera o XML deste tipo
            System.IO.Stream stream = new System.IO.MemoryStream(512000);
            // XmlSerializer writes Env1 as XML into memory. The 512000 given to MemoryStream is
            // only an initial capacity, so a larger document makes the stream grow rather than
            // fail.
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(nfse_gestaoiss.ConsultarLoteRpsEnvio));
            x.Serialize(stream, Env1);
            // Serialize leaves the position at the end, so the rewind is needed; without it Read
            // would copy nothing and txt would be empty. A MemoryStream returns all requested
            // bytes in one Read, so arr ends up holding the whole document.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] arr = new byte[stream.Length];
            stream.Read(arr, 0, (int)stream.Length);
            String txt = Encoding.UTF8.GetString(arr);
            // The request is logged before the XML declaration is removed, so the log shows the
            // serializer's own output.
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + txt);

            // retira esta tag porque ela atrapalha o soap envelope
            txt = txt.Replace("<?xml version=\"1.0\"?>", "");

            // realiza a comunicação com o webservice
            String txRespostaWS = Transmite(url, certificado, "ConsultarLoteRpsRequest", txt, envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item);
            // Transmite returns the HTTP body as text, SOAP envelope included. It is logged before
            // any trimming, so the raw reply can be compared with the handled one logged below.
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + txRespostaWS);
            // The service returns the inner answer escaped inside the SOAP envelope. Only &lt; and
            // &gt; are turned back; other entities such as &amp; stay as they are. The answer is
            // then cut down to the ConsultarLoteRpsResposta element so that LoadXml below gets a
            // single root.
            try {
                if (txRespostaWS.Contains("&lt;") || txRespostaWS.Contains("&gt;")) {
                    // a resposta vem com caracteres especiais;
                    // precisamos remover o envelope e os caracteres especiais
                    txRespostaWS = txRespostaWS.Replace("&lt;", "<").Replace("&gt;", ">");
                    // If the opening tag is absent, IndexOf gives -1 and Substring throws, and the
                    // catch below turns that into the E99 answer.
                    int pos = txRespostaWS.IndexOf("<ConsultarLoteRpsResposta");
                    txRespostaWS = txRespostaWS.Substring(pos);
                    // 27 is the length of the closing tag: 2 for the slash and opening bracket, 24
                    // for ConsultarLoteRpsResposta, 1 for the closing bracket. If that tag starts
                    // at index 500 of the cut string, fim is 527 and Substring keeps characters 0
                    // to 526, which drops the rest of the envelope.
                    int fim = txRespostaWS.LastIndexOf("</ConsultarLoteRpsResposta>") + 27;
                    txRespostaWS = txRespostaWS.Substring(0, fim);
                    nfsecomum.Log.WriteLine("RESPOSTA TRATADA\r\n" + txRespostaWS);
                }
                // transforma a resposta no XML no formato ABRASF
                // nem sempre vem o ListaNfse
                System.Xml.XmlDocument xmlDocResp = new System.Xml.XmlDocument();
                // LoadXml needs a single root. In the escaped case the cut above provides it;
                // otherwise the reply is parsed exactly as Transmite returned it, with the
                // envelope as root and the answer elements nested inside.
                xmlDocResp.LoadXml(txRespostaWS);
                // The namespace argument "*" makes GetElementsByTagName match by local name in any
                // namespace, so the lookups work whether or not the service prefixes its elements.
                // lstCodigo holds every Codigo in document order, wherever it sits.
                System.Xml.XmlNodeList lstListaNfse = xmlDocResp.GetElementsByTagName("ListaNfse", "*");
                System.Xml.XmlNodeList lstCodigo = xmlDocResp.GetElementsByTagName("Codigo", "*");

                // Any ListaNfse element counts as success, even if messages came back too.
                // Situacao is then written as 4 whatever the service sent, and only this path puts
                // an XML declaration before the root.
                if ((lstListaNfse != null) && (lstListaNfse.Count > 0)) {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                                    + "<ConsultarLoteRpsResposta xmlns=\"" + NAMESPACE + "\">"
                                    + "<Situacao>4</Situacao>"
                                    + "<ListaNfse>"
                                    + Funcoes.FunGenericas.MontaCompNfse(txRespostaWS, envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item)
                                    + "</ListaNfse>"
                                    + "</ConsultarLoteRpsResposta>";

                }
                else {
                    // Situacao defaults to 3 and becomes 2 only when the first Codigo in the whole
                    // reply is exactly E178. A reply whose codes are E178 then E10 gives 2, while
                    // E10 then E178 gives 3, because only index 0 is examined.
                    String codSituacao = "3";
                    if (lstCodigo[0].InnerText == "E178") {
                        codSituacao = "2";
                    }

                    System.Xml.XmlNodeList xnlMensagemRetorno = xmlDocResp.GetElementsByTagName("MensagemRetorno", "*");

                    txRespostaWS = "";

                    // Each MensagemRetorno in the reply, in any namespace, becomes one output
                    // MensagemRetorno in the same order. txRespostaWS was cleared just above and
                    // now serves as the buffer for these fragments, so the raw reply text is gone
                    // from here on.
                    foreach (System.Xml.XmlNode xn in xnlMensagemRetorno) {
                        string mensagem = "";
                        string lMensagem = "";
                        string lCorrecao = "";

                        lCorrecao = "";
                        // The XmlNode indexer returns the first child element whose qualified name
                        // is exactly Codigo, Mensagem or Correcao. Correcao is optional and
                        // checked for null before its text is read.
                        lMensagem = xn["Codigo"].InnerText;
                        mensagem = xn["Mensagem"].InnerText;

                        if (xn["Correcao"] != null) {
                            lCorrecao = xn["Correcao"].InnerText;
                        }

                        txRespostaWS += "<MensagemRetorno>"
                                            + "<Codigo>" + lMensagem + "</Codigo>"
                                            + "<Mensagem>" + mensagem + "</Mensagem>";
                        // An empty Correcao is treated like a missing one: the element is not
                        // written, and the message then holds only Codigo and Mensagem.
                        if (lCorrecao != "") {
                            txRespostaWS += "<Correcao>" + lCorrecao + "</Correcao>";
                        }
                        txRespostaWS += "</MensagemRetorno>";
                    }
                    // Unlike the note path, this answer has no XML declaration in front of the
                    // root. When the reply holds no MensagemRetorno, the list is written empty,
                    // still carrying the chosen Situacao.
                    resposta = "<ConsultarLoteRpsResposta xmlns=\"" + NAMESPACE + "\">"
                                    + "<Situacao>" + codSituacao + "</Situacao>"
                                    + "<ListaMensagemRetorno>"
                                    + txRespostaWS
                                    + "</ListaMensagemRetorno>"
                                    + "</ConsultarLoteRpsResposta>";
                }
            }
            catch (Exception e) {
                // Any exception while unwrapping, parsing or rebuilding is logged in full and
                // answered with Situacao 3 and code E99. This includes a missing opening tag and a
                // reply that is not well-formed XML. The caller then gets an answer of the usual
                // shape instead of an exception.
                nfsecomum.Log.WriteLine("ERRO: " + e.ToString());
                resposta = "<ConsultarLoteRpsResposta xmlns=\"" + NAMESPACE + "\">"
                                + "<Situacao>3</Situacao>"
                                + "<ListaMensagemRetorno>"
                                + "<MensagemRetorno>"
                                + "<Codigo>E99</Codigo>"
                                + "<Mensagem>Erro de exceção no plugin_gestaoiss</Mensagem>"
                                + "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>"
                                + "</MensagemRetorno>"
                                + "</ListaMensagemRetorno>"
                                + "</ConsultarLoteRpsResposta>";

            }

        }

        /// <summary>
        /// Looks up the note issued for one RPS, given by number, series and type. The flow mirrors
        /// BeltaroConsultarLoteRps, with ConsultarNfsePorRpsRequest as the SOAP operation. Here,
        /// though, the answer root is ConsultarNfseRpsResposta, it carries no Situacao, and success
        /// depends on a CompNfse element rather than ListaNfse.
        /// </summary>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio,
                                         string url,
                                         System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
                                         ref string resposta) {
            nfsecomum.Log.WriteLine("plugin_gestaoiss BeltaroConsultarNfseRps v4 26/01/2024");
            // transforma do XML TIPOS no XML GESTAOISS
            var Env1 = ConverteConsultarNfseRpsEnvio(envio);

            // gera o XML deste tipo
            System.IO.Stream stream = new System.IO.MemoryStream(512000);
            // Same in-memory serialization and rewind as in BeltaroConsultarLoteRps, here for
            // nfse_gestaoiss.ConsultarNfseRpsEnvio.
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(nfse_gestaoiss.ConsultarNfseRpsEnvio));
            x.Serialize(stream, Env1);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] arr = new byte[stream.Length];
            stream.Read(arr, 0, (int)stream.Length);
            String txt = Encoding.UTF8.GetString(arr);
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + txt);

            // retira esta tag porque ela atrapalha o soap envelope
            txt = txt.Replace("<?xml version=\"1.0\"?>", "");

            // realiza a comunicação com o webservice
            String txRespostaWS = Transmite(url, certificado, "ConsultarNfsePorRpsRequest", txt, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + txRespostaWS);
            try {
                if (txRespostaWS.Contains("&lt;") || txRespostaWS.Contains("&gt;")) {
                    // a resposta vem com caracteres especiais;
                    // precisamos remover o envelope e os caracteres especiais
                    txRespostaWS = txRespostaWS.Replace("&lt;", "<").Replace("&gt;", ">");
                    // If the opening tag is absent, IndexOf gives -1 and Substring throws, and the
                    // catch below turns that into the E99 answer.
                    int pos = txRespostaWS.IndexOf("<ConsultarNfseRpsResposta");
                    txRespostaWS = txRespostaWS.Substring(pos);
                    // 27 is again the length of the closing tag: ConsultarNfseRpsResposta has 24
                    // characters, plus 3 for the slash and the two brackets.
                    int fim = txRespostaWS.LastIndexOf("</ConsultarNfseRpsResposta>") + 27;
                    txRespostaWS = txRespostaWS.Substring(0, fim);
                    nfsecomum.Log.WriteLine("RESPOSTA TRATADA\r\n" + txRespostaWS);
                }
                // transforma a resposta no XML no formato ABRASF
                // nem sempre vem o ListaNfse
                System.Xml.XmlDocument xmlDocResp = new System.Xml.XmlDocument();
                xmlDocResp.LoadXml(txRespostaWS);
                // Despite its name, lstListaNfse holds CompNfse elements; one or more of them
                // means the note was found.
                System.Xml.XmlNodeList lstListaNfse = xmlDocResp.GetElementsByTagName("CompNfse", "*");
                System.Xml.XmlNodeList lstListaMensagemRetorno = xmlDocResp.GetElementsByTagName("MensagemRetorno", "*");


                // On success the text from MontaCompNfse for the reply and the provider's CpfCnpj
                // goes directly under the root, with no ListaNfse wrapper, after an XML
                // declaration.
                if ((lstListaNfse != null) && (lstListaNfse.Count > 0)) {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                                    + "<ConsultarNfseRpsResposta xmlns=\"" + NAMESPACE + "\">"
                                    + Funcoes.FunGenericas.MontaCompNfse(txRespostaWS, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item)
                                    + "</ConsultarNfseRpsResposta>";
                }
                else {
                    // monta a mensagem de erro
                    txRespostaWS = "";
                    // The children are read by position, so each MensagemRetorno must list Codigo,
                    // Mensagem and Correcao in that order. Correcao is optional: a message without
                    // it has no third child, and its Correcao is left out.
                    foreach (System.Xml.XmlNode xn in lstListaMensagemRetorno) {
                        txRespostaWS += "<MensagemRetorno>" +
                                        "<Codigo>" + xn.ChildNodes.Item(0).InnerText + "</Codigo>" +
                                        "<Mensagem>" + xn.ChildNodes.Item(1).InnerText + "</Mensagem>" +
                                        (xn.ChildNodes.Item(2) != null ? "<Correcao>" + xn.ChildNodes.Item(2).InnerText + "</Correcao>" : "") +
                                    "</MensagemRetorno>";

                    }
                    // When the reply has neither CompNfse nor MensagemRetorno, this still yields a
                    // root with an empty ListaMensagemRetorno and no declaration.
                    resposta = "<ConsultarNfseRpsResposta xmlns=\"" + NAMESPACE + "\">"
                                    + "<ListaMensagemRetorno>"
                                    + txRespostaWS
                                    + "</ListaMensagemRetorno>"
                                    + "</ConsultarNfseRpsResposta>";
                }
            }
            catch (Exception e) {
                // Same E99 fallback as in the lot query, but without a Situacao element, matching
                // the other answers this method builds.
                nfsecomum.Log.WriteLine("ERRO: " + e);
                resposta = "<ConsultarNfseRpsResposta xmlns=\"" + NAMESPACE + "\">"
                                + "<ListaMensagemRetorno>"
                                + "<MensagemRetorno>"
                                + "<Codigo>E99</Codigo>"
                                + "<Mensagem>Erro de exceção</Mensagem>"
                                + "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>"
                                + "</MensagemRetorno>"
                                + "</ListaMensagemRetorno>"
                                + "</ConsultarNfseRpsResposta>";

            }

        }

        /// <summary>
        /// Queries notes by number range (Faixa) and page. Unlike the other two queries it does not
        /// use Transmite: the generated proxy_gestaoiss.NfseWSService builds the SOAP call itself.
        /// The XML declaration is therefore not stripped, and this method sets neither the
        /// configurator timeout nor the TLS options.
        /// </summary>
        public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio,
                                      string url,
                                      System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
                                      ref string resposta) {
            nfsecomum.Log.WriteLine("plugin_gestaoiss BeltaroConsultarNfse v4 26/01/2024");
            // transforma do XML TIPOS no XML GESTAOISS
            var Env1 = ConverteConsultarNfseEnvio(envio);

            // gera o XML deste tipo
            System.IO.Stream stream = new System.IO.MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(nfse_gestaoiss.ConsultarNfseFaixaEnvio));
            x.Serialize(stream, Env1);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] arr = new byte[stream.Length];
            stream.Read(arr, 0, (int)stream.Length);
            String txt = Encoding.UTF8.GetString(arr);
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + txt);


            // realiza a comunicação com o webservice
            proxy_gestaoiss.NfseWSService svc = new proxy_gestaoiss.NfseWSService();
            // The proxy is pointed at the url the caller passed, not at any address built into it.
            svc.Url = url;
            // The client certificate is attached only for addresses starting with lower-case
            // https. This test is case-sensitive, whereas Transmite lowercases the url before the
            // same test.
            if (url.StartsWith("https"))
                svc.ClientCertificates.Add(certificado);

            // CABECALHO goes as the header argument and txt as the data argument. The proxy
            // returns the inner answer as a string, so there is no envelope to cut away here.
            String txRespostaWS = svc.ConsultarNfsePorFaixa(CABECALHO, txt);
            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + txRespostaWS);
            // transforma a resposta no XML no formato ABRASF
            try {
                // nem sempre vem o CompNfse
                System.Xml.XmlDocument xmlDocResp = new System.Xml.XmlDocument();
                xmlDocResp.LoadXml(txRespostaWS);
                // As in the RPS query, CompNfse elements matched in any namespace decide between
                // the note list and the message list.
                System.Xml.XmlNodeList lstListaNfse = xmlDocResp.GetElementsByTagName("CompNfse", "*");
                System.Xml.XmlNodeList lstListaMensagemRetorno = xmlDocResp.GetElementsByTagName("MensagemRetorno", "*");

                // Here the CompNfse text is wrapped in ListaNfse under a
                // ConsultarNfseFaixaResposta root with the XML declaration; no Situacao is
                // written.
                if ((lstListaNfse != null) && (lstListaNfse.Count > 0)) {
                    resposta = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                                    + "<ConsultarNfseFaixaResposta xmlns=\"" + NAMESPACE + "\">"
                                    + "<ListaNfse>"
                                    + Funcoes.FunGenericas.MontaCompNfse(txRespostaWS, envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item)
                                    + "</ListaNfse>"
                                    + "</ConsultarNfseFaixaResposta>";
                }
                else {
                    // monta a mensagem de erro
                    txRespostaWS = "";
                    // The children are read by position: Codigo, Mensagem, Correcao. A message
                    // without Correcao has no third child, and its Correcao is left out. The proxy
                    // has already unescaped the answer, so the texts are escaped again.
                    foreach (System.Xml.XmlNode xn in lstListaMensagemRetorno) {
                        txRespostaWS += "<MensagemRetorno>" +
                                        "<Codigo>" + System.Security.SecurityElement.Escape(xn.ChildNodes.Item(0).InnerText) + "</Codigo>" +
                                        "<Mensagem>" + System.Security.SecurityElement.Escape(xn.ChildNodes.Item(1).InnerText) + "</Mensagem>" +
                                        (xn.ChildNodes.Item(2) != null ? "<Correcao>" + System.Security.SecurityElement.Escape(xn.ChildNodes.Item(2).InnerText) + "</Correcao>" : "") +
                                    "</MensagemRetorno>";

                    }
                    // Built without a declaration. An empty message list results when the reply
                    // holds neither notes nor messages.
                    resposta = "<ConsultarNfseFaixaResposta xmlns=\"" + NAMESPACE + "\">"
                                    + "<ListaMensagemRetorno>"
                                    + txRespostaWS
                                    + "</ListaMensagemRetorno>"
                                    + "</ConsultarNfseFaixaResposta>";
                }
            }
            catch (Exception e) {
                // Same E99 fallback as in the RPS query, under the ConsultarNfseFaixaResposta
                // root.
                nfsecomum.Log.WriteLine("ERRO: " + e);
                resposta = "<ConsultarNfseFaixaResposta xmlns=\"" + NAMESPACE + "\">"
                                + "<ListaMensagemRetorno>"
                                + "<MensagemRetorno>"
                                + "<Codigo>E99</Codigo>"
                                + "<Mensagem>Erro de exceção</Mensagem>"
                                + "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>"
                                + "</MensagemRetorno>"
                                + "</ListaMensagemRetorno>"
                                + "</ConsultarNfseFaixaResposta>";

            }

        }

        #region Métodos Específicos do GESTAOISS

        // Não existe este método lá

        private String ConsultarSituacaoLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio,
                                                      String url,
                                                      System.Security.Cryptography.X509Certificates.X509Certificate2 certificado) {
            return nfsecomum.Rotinas.OperacaoNaoImplementada("ConsultarSituacaoLoteRps");
        }


        #endregion

        #region Transforma as Mensagens

        /// <summary>
        /// Maps a lot of RPS from the generic types to nfse_gestaoiss for sending. It applies this
        /// service's rules on which optional values are written. Besides EnviarLoteRpsEnvio it
        /// reads orig.ComplementoServicos, orig.ComplementoLote and configurator switches keyed by
        /// the lot's CpfCnpj. Exactly QuantidadeRps entries are converted, taken by index from
        /// ListaRps, so ListaRps must hold at least that many.
        /// </summary>
        public nfse_gestaoiss.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(nfsetipos.BeltaroEnviarLoteRpsEnvio orig) {
            nfse_gestaoiss.EnviarLoteRpsEnvio Dest = new nfse_gestaoiss.EnviarLoteRpsEnvio();
            Dest.LoteRps = new nfse_gestaoiss.tcLoteRps();
            Dest.LoteRps.Id = orig.EnviarLoteRpsEnvio.LoteRps.Id;
            // The second assignment replaces the first, so the lot's Id carries NumeroLote; for
            // lot number 15 the Id is 15.
            Dest.LoteRps.Id = orig.EnviarLoteRpsEnvio.LoteRps.NumeroLote;
            // Fixed at 2.02 to match versaoDados in CABECALHO.
            Dest.LoteRps.versao = "2.02";
            Dest.LoteRps.NumeroLote = orig.EnviarLoteRpsEnvio.LoteRps.NumeroLote;
            // campos alterados
            Dest.LoteRps.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
            // Only Cpf is carried over as Cpf; any other source choice becomes Cnpj. The same
            // two-way mapping is used below for the provider and the taker.
            Dest.LoteRps.CpfCnpj.ItemElementName = (orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
            Dest.LoteRps.CpfCnpj.Item = orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item;
            // fim dos campos alterados
            Dest.LoteRps.InscricaoMunicipal = orig.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal;
            Dest.LoteRps.QuantidadeRps = orig.EnviarLoteRpsEnvio.LoteRps.QuantidadeRps;
            // este é campo trocado
            Dest.LoteRps.ListaRps = new nfse_gestaoiss.tcDeclaracaoPrestacaoServico[Dest.LoteRps.QuantidadeRps];
            // x indexes both the new ListaRps and the source ListaRps, so entry order is kept. For
            // ExigibilidadeISS 4 the same x is also applied to ComplementoServicos further down.
            for (int x = 0; x < Dest.LoteRps.QuantidadeRps; x++) {
                Dest.LoteRps.ListaRps[x] = new nfse_gestaoiss.tcDeclaracaoPrestacaoServico();
                Dest.LoteRps.ListaRps[x].InfDeclaracaoPrestacaoServico = new nfse_gestaoiss.tcInfDeclaracaoPrestacaoServico();
                nfse_gestaoiss.tcInfDeclaracaoPrestacaoServico InfDest = Dest.LoteRps.ListaRps[x].InfDeclaracaoPrestacaoServico;
                nfsetipos.tcInfDeclaracaoPrestacaoServico InfOrig =orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[x].InfDeclaracaoPrestacaoServico;
                // The declaration Id is the RPS Id with Rps in front, so an RPS Id of 42 gives
                // Rps42. RpsDest.Id below keeps the bare value.
                InfDest.Id = "Rps" + InfOrig.Rps.Id;
                InfDest.Rps = new nfse_gestaoiss.tcInfRps();
                nfse_gestaoiss.tcInfRps RpsDest = InfDest.Rps;
                nfsetipos.tcInfRps RpsOrig =InfOrig.Rps;
                InfDest.Competencia = InfOrig.Competencia;
                InfDest.Servico = new nfse_gestaoiss.tcDadosServico();
                nfse_gestaoiss.tcDadosServico ServicoDest = InfDest.Servico;
                nfsetipos.tcDadosServico ServicoOrig =InfOrig.Servico;

                RpsDest.Id = RpsOrig.Id;
                RpsDest.IdentificacaoRps = new nfse_gestaoiss.tcIdentificacaoRps();
                RpsDest.IdentificacaoRps.Numero = RpsOrig.IdentificacaoRps.Numero;
                RpsDest.IdentificacaoRps.Serie = RpsOrig.IdentificacaoRps.Serie;
                RpsDest.IdentificacaoRps.Tipo = RpsOrig.IdentificacaoRps.Tipo;
                RpsDest.DataEmissao = RpsOrig.DataEmissao;
                RpsDest.Status = RpsOrig.Status;
                // substituido
                if (RpsOrig.RpsSubstituido !=null) {
                    // A replaced RPS is copied only when the source names one; otherwise
                    // RpsSubstituido stays null and is left out.
                    RpsDest.RpsSubstituido = new nfse_gestaoiss.tcIdentificacaoRps();
                    RpsDest.RpsSubstituido.Numero = RpsOrig.RpsSubstituido.Numero;
                    RpsDest.RpsSubstituido.Serie = RpsOrig.RpsSubstituido.Serie;
                    RpsDest.RpsSubstituido.Tipo = RpsOrig.RpsSubstituido.Tipo;
                }
                InfDest.RegimeEspecialTributacaoSpecified = InfOrig.RegimeEspecialTributacaoSpecified;
                InfDest.RegimeEspecialTributacao = InfOrig.RegimeEspecialTributacao;
                InfDest.OptanteSimplesNacional = InfOrig.OptanteSimplesNacional;
                InfDest.IncentivoFiscal = InfOrig.IncentivoFiscal;

                ServicoDest.Valores = new nfse_gestaoiss.tcValoresDeclaracaoServico();
                nfse_gestaoiss.tcValoresDeclaracaoServico ValoresDest = ServicoDest.Valores;
                nfsetipos.tcValoresDeclaracaoServico ValoresOrig = ServicoOrig.Valores;

                ValoresDest.ValorServicos = ValoresOrig.ValorServicos;
                ValoresDest.ValorDeducoes = ValoresOrig.ValorDeducoes;
                ValoresDest.ValorDeducoesSpecified = (ValoresDest.ValorDeducoes > 0) ? ValoresOrig.ValorDeducoesSpecified : false; ;
                // ValorDeducoesSpecified is set to true right after the conditional line, so
                // ValorDeducoes is always written, even as 0. Pis, Cofins, Inss, Ir and Csll below
                // follow the same two-step pattern and are likewise always written.
                ValoresDest.ValorDeducoesSpecified = true;
                ValoresDest.ValorPis = ValoresOrig.ValorPis;
                ValoresDest.ValorPisSpecified = (ValoresDest.ValorPis > 0) ? ValoresOrig.ValorPisSpecified : false;
                ValoresDest.ValorPisSpecified = true;
                ValoresDest.ValorCofins = ValoresOrig.ValorCofins;
                ValoresDest.ValorCofinsSpecified = (ValoresDest.ValorCofins > 0) ? ValoresOrig.ValorCofinsSpecified : false;
                ValoresDest.ValorCofinsSpecified = true;
                ValoresDest.ValorInss = ValoresOrig.ValorInss;
                ValoresDest.ValorInssSpecified = (ValoresDest.ValorInss > 0) ? ValoresOrig.ValorInssSpecified : false;
                ValoresDest.ValorInssSpecified = true;
                ValoresDest.ValorIr = ValoresOrig.ValorIr;
                ValoresDest.ValorIrSpecified = (ValoresDest.ValorIr > 0) ? ValoresOrig.ValorIrSpecified : false;
                ValoresDest.ValorIrSpecified = true;
                ValoresDest.ValorCsll = ValoresOrig.ValorCsll;
                ValoresDest.ValorCsllSpecified = (ValoresDest.ValorCsll > 0) ? ValoresOrig.ValorCsllSpecified : false;
                ValoresDest.ValorCsllSpecified = true;
                ValoresDest.OutrasRetencoes = ValoresOrig.OutrasRetencoes;
                // OutrasRetencoes has no forced true: it is written only when it is above 0 and
                // the source also marked it specified. A value of 0 is left out whatever the
                // source flag says.
                ValoresDest.OutrasRetencoesSpecified = (ValoresDest.OutrasRetencoes > 0) ? ValoresOrig.OutrasRetencoesSpecified : false;
                ValoresDest.Aliquota = ValoresOrig.Aliquota;

                // ValorIss starts with the source flag, but the aliquot rule below may clear it.
                ValoresDest.ValorIss = ValoresOrig.ValorIss;
                ValoresDest.ValorIssSpecified = ValoresOrig.ValorIssSpecified;

                // When the configurator value SempreEnviaAliquota for this CpfCnpj reads sim, in
                // any letter case, Aliquota follows the source flag. Otherwise it is written only
                // when the service's municipality code differs from the provider's address
                // municipality in ComplementoLote. Example: service and provider share the same
                // municipality code and the switch is unset, so AliquotaSpecified becomes false.
                if (Funcoes.FunGenericas.BuscaComplementosConfigurador(Dest.LoteRps.CpfCnpj.Item,"SempreEnviaAliquota").ToLower() == "sim") { 
                    ValoresDest.AliquotaSpecified = ValoresOrig.AliquotaSpecified;
                } else { 
                    if (ServicoOrig.CodigoMunicipio != orig.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio) {
                        ValoresDest.AliquotaSpecified = ValoresOrig.AliquotaSpecified;
                    } else { 
                        ValoresDest.AliquotaSpecified = false;
                    }
                }
                // ValorIss is not written without Aliquota. Continuing the example above,
                // ValorIssSpecified also becomes false, even if the source marked it.
                if (ValoresDest.AliquotaSpecified == false) { 
                    ValoresDest.ValorIssSpecified = false;
                }

                ValoresDest.DescontoIncondicionado = ValoresOrig.DescontoIncondicionado;
                // Both discounts follow the OutrasRetencoes rule: each is written only when
                // positive and marked in the source.
                ValoresDest.DescontoIncondicionadoSpecified = (ValoresDest.DescontoIncondicionado > 0) ? ValoresOrig.DescontoIncondicionadoSpecified : false;
                ValoresDest.DescontoCondicionado = ValoresOrig.DescontoCondicionado;
                ValoresDest.DescontoCondicionadoSpecified = (ValoresDest.DescontoCondicionado > 0) ? ValoresOrig.DescontoCondicionadoSpecified : false;
                ServicoDest.IssRetido = ServicoOrig.IssRetido;
                // When IssRetido is 1, ResponsavelRetencao is always written: a source value of 0
                // is replaced by 1, and any other value is copied. For other IssRetido values it
                // is not marked specified here.
                if (ServicoDest.IssRetido == 1) {
                    ServicoDest.ResponsavelRetencaoSpecified = true;
                    if (ServicoOrig.ResponsavelRetencao!=0) { 
                        ServicoDest.ResponsavelRetencao = ServicoOrig.ResponsavelRetencao;
                    } else { 
                        ServicoDest.ResponsavelRetencao = 1;
                    }
                }
                ServicoDest.ItemListaServico = ServicoOrig.ItemListaServico;
                ServicoDest.CodigoCnaeSpecified = ServicoOrig.CodigoCnaeSpecified;
                // CodigoCnaeSpecified is forced to true after the source flag is copied, so
                // CodigoCnae is always written, even as 0.
                ServicoDest.CodigoCnaeSpecified = true;
                ServicoDest.CodigoCnae = ServicoOrig.CodigoCnae;
                ServicoDest.CodigoTributacaoMunicipio = ServicoOrig.CodigoTributacaoMunicipio;

                // With this switch on, Discriminacao is rebuilt from every ComplementoServicos
                // entry whose RPS number, series and type match this RPS. The entries are joined
                // with "; ". If no entry matches, Discriminacao stays null and is left so.
                if (Funcoes.FunGenericas.BuscaComplementosConfigurador(Dest.LoteRps.CpfCnpj.Item, "NaoEnviaObservacao").ToLower() == "sim") {
                    // preenche a Discriminacao com as demais observações
                    // há quem mande apenas o 1º serviço para dizer o que foi realizado e no 2º em diante traz 
                    // numero de certidão de imovel, numero documento engenhiro etc...
                    for (int analiseComplementoServico = 0; analiseComplementoServico < orig.ComplementoServicos.Length; analiseComplementoServico++) {
                        if ((orig.ComplementoServicos[analiseComplementoServico].IdentificacaoRps.Numero == InfOrig.Rps.IdentificacaoRps.Numero)
                            && (orig.ComplementoServicos[analiseComplementoServico].IdentificacaoRps.Serie == InfOrig.Rps.IdentificacaoRps.Serie)
                            && (orig.ComplementoServicos[analiseComplementoServico].IdentificacaoRps.Tipo == InfOrig.Rps.IdentificacaoRps.Tipo)) {
                            ServicoDest.Discriminacao = ServicoDest.Discriminacao + orig.ComplementoServicos[analiseComplementoServico].Servico.Discriminacao + "; ";
                        }
                    }
                    // Trim removes the trailing space, and cutting to the untrimmed length minus 2
                    // drops the trailing semicolon. Example: entries A and B give A; B; of 6
                    // characters. Trim leaves 5 characters, and Substring(0, 4) gives A; B. The
                    // first concatenation starts from null, which C# treats as an empty string.
                    if (ServicoDest.Discriminacao != null)
                        ServicoDest.Discriminacao = ServicoDest.Discriminacao.Trim().Substring(0, ServicoDest.Discriminacao.Length - 2);
                }
                else { 
                    ServicoDest.Discriminacao = ServicoOrig.Discriminacao;
                }
                ServicoDest.CodigoMunicipio = ServicoOrig.CodigoMunicipio;
                ServicoDest.CodigoPais = ServicoOrig.CodigoPais;
                ServicoDest.ExigibilidadeISS = ServicoOrig.ExigibilidadeISS;
                ServicoDest.MunicipioIncidenciaSpecified = false;
                // MunicipioIncidencia is written only for ExigibilidadeISS 1, 6 or 7, and then
                // equals the service's CodigoMunicipio; for any other value it is left out.
                if (ServicoOrig.ExigibilidadeISS == 1 || ServicoOrig.ExigibilidadeISS == 6 || ServicoOrig.ExigibilidadeISS == 7) {
                    ServicoDest.MunicipioIncidenciaSpecified = true;
                    ServicoDest.MunicipioIncidencia = ServicoOrig.CodigoMunicipio;
                }

                ServicoDest.NumeroProcesso = ServicoOrig.NumeroProcesso;

                InfDest.Prestador = new nfse_gestaoiss.tcIdentificacaoPrestador();
                // campo trocado
                InfDest.Prestador.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
                InfDest.Prestador.CpfCnpj.ItemElementName = (InfOrig.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
                InfDest.Prestador.CpfCnpj.Item = InfOrig.Prestador.CpfCnpj.Item;
                // The provider's InscricaoMunicipal comes from the lot, not from the RPS, so every
                // RPS in the lot carries the same one.
                InfDest.Prestador.InscricaoMunicipal = orig.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal;

                // The taker, its identification, its CpfCnpj, its address and its contact are each
                // copied only when present in the source, so a partial taker stays partial in the
                // output.
                if (InfOrig.Tomador != null) {
                    InfDest.Tomador = new nfse_gestaoiss.tcDadosTomador();
                    nfse_gestaoiss.tcDadosTomador TomadorDest = InfDest.Tomador;
                    nfsetipos.tcDadosTomador TomadorOrig = InfOrig.Tomador;
                    if (TomadorOrig.IdentificacaoTomador != null) {
                        TomadorDest.IdentificacaoTomador = new nfse_gestaoiss.tcIdentificacaoTomador();
                        if (TomadorOrig.IdentificacaoTomador.CpfCnpj!= null) {
                            TomadorDest.IdentificacaoTomador.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
                            TomadorDest.IdentificacaoTomador.CpfCnpj.ItemElementName = (TomadorOrig.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
                            TomadorDest.IdentificacaoTomador.CpfCnpj.Item = TomadorOrig.IdentificacaoTomador.CpfCnpj.Item;
                        }
                        TomadorDest.IdentificacaoTomador.InscricaoMunicipal = TomadorOrig.IdentificacaoTomador.InscricaoMunicipal;
                    }

                    TomadorDest.RazaoSocial = TomadorOrig.RazaoSocial;

                    if (TomadorOrig.Endereco != null) {
                        // este não é um tipo que pode ser autorconvertido pelo Visual Studio
                        TomadorDest.Endereco = new nfse_gestaoiss.tcEndereco();
                        TomadorDest.Endereco.Endereco = TomadorOrig.Endereco.Endereco;
                        TomadorDest.Endereco.Numero = TomadorOrig.Endereco.Numero;
                        TomadorDest.Endereco.Complemento = TomadorOrig.Endereco.Complemento;
                        TomadorDest.Endereco.Bairro = TomadorOrig.Endereco.Bairro;
                        // The specified flag is copied along with CodigoMunicipio, so an address
                        // without a municipality code still omits it.
                        TomadorDest.Endereco.CodigoMunicipioSpecified = TomadorOrig.Endereco.CodigoMunicipioSpecified;
                        TomadorDest.Endereco.CodigoMunicipio = TomadorOrig.Endereco.CodigoMunicipio;
                        TomadorDest.Endereco.Uf = TomadorOrig.Endereco.Uf;
                        TomadorDest.Endereco.Cep = TomadorOrig.Endereco.Cep;
                    }

                    if (TomadorOrig.Contato != null) {
                        TomadorDest.Contato = new nfse_gestaoiss.tcContato();
                        TomadorDest.Contato.Telefone = TomadorOrig.Contato.Telefone;
                        TomadorDest.Contato.Email = TomadorOrig.Contato.Email;
                    }
                }

                if (ServicoOrig.ExigibilidadeISS == 4) {
                    // For ExigibilidadeISS 4, a non-null CodigoPais from ComplementoServicos
                    // replaces the one copied from the service. The entry is picked by position x,
                    // not by matching the RPS number. ComplementoServicos must therefore follow
                    // ListaRps order and have at least as many entries.
                    if (orig.ComplementoServicos[x].Servico.CodigoPais != null) ServicoDest.CodigoPais = orig.ComplementoServicos[x].Servico.CodigoPais;
                }
                // No intermediary is sent, whatever the source holds.
                InfDest.Intermediario = null;
            }
            return Dest;
        }

        private nfsetipos.EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(nfse_gestaoiss.EnviarLoteRpsResposta Orig) {
            nfsetipos.EnviarLoteRpsResposta Dest = new nfsetipos.EnviarLoteRpsResposta();
            Dest.Items = new object[Orig.Items.Length];
            Dest.ItemsElementName = new nfsetipos.ItemsChoiceType3[Orig.Items.Length];
            for (int c = 0; c < Orig.Items.Length; c++) {
                if (Orig.ItemsElementName[c] == nfse_gestaoiss.ItemsChoiceType3.NumeroLote) {
                    Dest.ItemsElementName[c] = ItemsChoiceType3.NumeroLote;
                    Dest.Items[c] = Orig.Items[c];
                }
                else if (Orig.ItemsElementName[c] == nfse_gestaoiss.ItemsChoiceType3.DataRecebimento) {
                    Dest.ItemsElementName[c] = ItemsChoiceType3.DataRecebimento;
                    Dest.Items[c] = Orig.Items[c];
                }
                else if (Orig.ItemsElementName[c] == nfse_gestaoiss.ItemsChoiceType3.Protocolo) {
                    Dest.ItemsElementName[c] = ItemsChoiceType3.Protocolo;
                    Dest.Items[c] = Orig.Items[c];
                }
                else if (Orig.ItemsElementName[c] == nfse_gestaoiss.ItemsChoiceType3.ListaMensagemRetorno) {
                    Dest.ItemsElementName[c] = ItemsChoiceType3.ListaMensagemRetorno;
                    Dest.Items[c] = new nfsetipos.ListaMensagemRetorno();
                    ConverteListaMensagemRetorno((nfse_gestaoiss.ListaMensagemRetorno)Orig.Items[c],(nfsetipos.ListaMensagemRetorno)Dest.Items[c]);
                }
            }

            return Dest;
        }

        /// <summary>
        /// Builds the lot query from the provider identification and the protocol. The Cpf-or-Cnpj
        /// choice is mapped as in the lot conversion.
        /// </summary>
        public nfse_gestaoiss.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(nfsetipos.BeltaroConsultarLoteRpsEnvio orig) {
            nfse_gestaoiss.ConsultarLoteRpsEnvio Dest = new nfse_gestaoiss.ConsultarLoteRpsEnvio();
            Dest.Prestador = new nfse_gestaoiss.tcIdentificacaoPrestador();
            // campo trocado
            Dest.Prestador.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
            Dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
            Dest.Prestador.CpfCnpj.Item = orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            Dest.Prestador.InscricaoMunicipal = orig.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;

            Dest.Protocolo = orig.ConsultarLoteRpsEnvio.Protocolo;

            return Dest;
        }

        /// <summary>
        /// Maps a typed lot-query answer back to the generic types. Situacao is copied as is, and
        /// Item is handled by its runtime type: a plain message list, a lot message list or a note
        /// list.
        /// </summary>
        public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_gestaoiss.ConsultarLoteRpsResposta orig) {
            nfsetipos.ConsultarLoteRpsResposta Dest = new nfsetipos.ConsultarLoteRpsResposta();
            Dest.Situacao = orig.Situacao;
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.ListaMensagemRetorno)) {
                Dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(((nfse_gestaoiss.ListaMensagemRetorno)(orig.Item)),(ListaMensagemRetorno)Dest.Item);
            }
            // This test stands apart from the one above, while the note-list test is chained to it
            // with else. The three types are distinct, so at most one branch fills Dest.Item.
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.ListaMensagemRetornoLote)) {
                Dest.Item = new nfsetipos.ListaMensagemRetornoLote();
                ConverteListaMensagemRetornoLote(((nfse_gestaoiss.ListaMensagemRetornoLote)(orig.Item)), (ListaMensagemRetornoLote)Dest.Item);
            } else if (orig.Item.GetType() == typeof(nfse_gestaoiss.ConsultarLoteRpsRespostaListaNfse)) {
                // Only the first CompNfse of the note list is converted. The output list always
                // has length 1, and its Nfse versao is set to 2.00 whatever the source held.
                Dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)Dest.Item).CompNfse = new nfsetipos.tcCompNfse[1];
                nfse_gestaoiss.ConsultarLoteRpsRespostaListaNfse nfseOrig = (nfse_gestaoiss.ConsultarLoteRpsRespostaListaNfse)orig.Item;
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)Dest.Item).CompNfse[0] = new nfsetipos.tcCompNfse();
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)Dest.Item).CompNfse[0].Nfse = new nfsetipos.tcNfse();
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)Dest.Item).CompNfse[0].Nfse.versao = "2.00";
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)Dest.Item).CompNfse[0].Nfse.InfNfse = new tcInfNfse();
                // ConverteNfse fills an InfNfse that already exists rather than returning one, so
                // the target object has to be created first, as done just above.
                nfse_gestaoiss.tcInfNfse nfseDestOrig = nfseOrig.CompNfse[0].Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDestDest= ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)Dest.Item).CompNfse[0].Nfse.InfNfse;
                ConverteNfse(nfseDestOrig, nfseDestDest);
            }
            return Dest;
        }

        /// <summary>
        /// Builds the RPS query from the provider identification and the RPS number, series and
        /// type; nothing else from the source is carried.
        /// </summary>
        public nfse_gestaoiss.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(nfsetipos.BeltaroConsultarNfseRpsEnvio orig) {
            nfse_gestaoiss.ConsultarNfseRpsEnvio Dest = new nfse_gestaoiss.ConsultarNfseRpsEnvio();
            Dest.Prestador = new nfse_gestaoiss.tcIdentificacaoPrestador();
            Dest.Prestador.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
            Dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
            Dest.Prestador.CpfCnpj.Item = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item;
            Dest.Prestador.InscricaoMunicipal = orig.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal;
            Dest.IdentificacaoRps = new nfse_gestaoiss.tcIdentificacaoRps();
            Dest.IdentificacaoRps.Numero = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero;
            Dest.IdentificacaoRps.Serie = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie;
            Dest.IdentificacaoRps.Tipo = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo;

            return Dest;
        }

        /// <summary>
        /// Maps a typed RPS-query answer back. A message list is copied through
        /// ConverteListaMensagemRetorno. A single CompNfse is rebuilt as a new Nfse whose InfNfse
        /// is filled by ConverteNfse; unlike the lot and range answers, no versao is set on it.
        /// </summary>
        public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_gestaoiss.ConsultarNfseRpsResposta orig) {
            nfsetipos.ConsultarNfseRpsResposta Dest = new nfsetipos.ConsultarNfseRpsResposta();
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.ListaMensagemRetorno)) {
                Dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(((nfse_gestaoiss.ListaMensagemRetorno)(orig.Item)), (ListaMensagemRetorno)Dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.tcCompNfse)) {
                nfsetipos.tcCompNfse destent = new tcCompNfse();
                // sempretem um NFSe + InfNfse
                destent.Nfse = new tcNfse();
                destent.Nfse.InfNfse = new tcInfNfse();

                // copia os dados existentes
                nfse_gestaoiss.tcInfNfse nfseDestOrig = ((nfse_gestaoiss.tcCompNfse)orig.Item).Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDestDest= destent.Nfse.InfNfse;
                ConverteNfse(nfseDestOrig, nfseDestDest);

                Dest.Item = destent;
            }
            return Dest;
        }


        /// <summary>
        /// Builds the range query from the provider, the first and last note numbers of Faixa, and
        /// Pagina, all copied as given.
        /// </summary>
        public nfse_gestaoiss.ConsultarNfseFaixaEnvio ConverteConsultarNfseEnvio(nfsetipos.BeltaroConsultarNfseEnvio orig) {
            nfse_gestaoiss.ConsultarNfseFaixaEnvio Dest = new nfse_gestaoiss.ConsultarNfseFaixaEnvio();
            Dest.Prestador = new nfse_gestaoiss.tcIdentificacaoPrestador();
            Dest.Prestador.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
            Dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
            Dest.Prestador.CpfCnpj.Item = orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item;
            Dest.Prestador.InscricaoMunicipal = orig.ConsultarNfseFaixaEnvio.Prestador.InscricaoMunicipal;
            Dest.Faixa = new nfse_gestaoiss.ConsultarNfseFaixaEnvioFaixa();
            Dest.Faixa.NumeroNfseInicial = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial;
            Dest.Faixa.NumeroNfseFinal = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseFinal;
            Dest.Pagina = orig.ConsultarNfseFaixaEnvio.Pagina;

            return Dest;
        }

        /// <summary>
        /// Maps a typed range answer back. As in the lot answer, only CompNfse[0] is converted, so
        /// a page holding several notes comes back as a one-element list.
        /// </summary>
        public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_gestaoiss.ConsultarNfseFaixaResposta orig) {
            nfsetipos.ConsultarNfseFaixaResposta Dest = new nfsetipos.ConsultarNfseFaixaResposta();
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.ListaMensagemRetorno)) {
                Dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(((nfse_gestaoiss.ListaMensagemRetorno)(orig.Item)), (ListaMensagemRetorno)Dest.Item);
            }

            if (orig.Item.GetType() == typeof(nfse_gestaoiss.ConsultarNfseFaixaRespostaListaNfse)) {
                Dest.Item = new nfsetipos.ConsultarNfseFaixaRespostaListaNfse();
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)Dest.Item).CompNfse = new nfsetipos.tcCompNfse[1];
                nfse_gestaoiss.ConsultarNfseFaixaRespostaListaNfse nfseOrig = (nfse_gestaoiss.ConsultarNfseFaixaRespostaListaNfse)orig.Item;
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)Dest.Item).CompNfse[0] = new nfsetipos.tcCompNfse();
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)Dest.Item).CompNfse[0].Nfse = new nfsetipos.tcNfse();
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)Dest.Item).CompNfse[0].Nfse.versao = "2.00";
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)Dest.Item).CompNfse[0].Nfse.InfNfse = new tcInfNfse();
                nfse_gestaoiss.tcInfNfse nfseDestOrig = nfseOrig.CompNfse[0].Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDestDest= ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)Dest.Item).CompNfse[0].Nfse.InfNfse;
                ConverteNfse(nfseDestOrig, nfseDestDest);
            }

            return Dest;
        }

        /// <summary>
        /// Builds a cancel request from the generic one, copying the request Id, the note
        /// identification with its Cpf-or-Cnpj choice, and the cancel code.
        /// </summary>
        public nfse_gestaoiss.CancelarNfseEnvio ConverteCancelarNfseEnvio(nfsetipos.BeltaroCancelarNfseEnvio orig) {
            nfse_gestaoiss.CancelarNfseEnvio Dest = new nfse_gestaoiss.CancelarNfseEnvio();
            Dest.Pedido = new nfse_gestaoiss.tcPedidoCancelamento();
            Dest.Pedido.InfPedidoCancelamento = new nfse_gestaoiss.tcInfPedidoCancelamento();
            Dest.Pedido.InfPedidoCancelamento.Id = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.Id;
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_gestaoiss.tcIdentificacaoNfse();
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfse_gestaoiss.tcCpfCnpj();
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = (orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cpf) ? nfse_gestaoiss.ItemChoiceType.Cpf : nfse_gestaoiss.ItemChoiceType.Cnpj;
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            Dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
            Dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.CodigoCancelamento;
            // CodigoCancelamento is always marked specified, so it is written even when 0.
            Dest.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;

            return Dest;
        }

        /// <summary>
        /// Maps a typed cancel answer back. A message list is copied. A confirmation is rebuilt as
        /// a one-element NfseCancelamento with versao 2.00 and DataHora. Its Pedido is added only
        /// when both Pedido and InfPedidoCancelamento came back.
        /// </summary>
        public nfsetipos.CancelarNfseResposta ConverteCancelarNfseResposta(nfse_gestaoiss.CancelarNfseResposta orig) {
            nfsetipos.CancelarNfseResposta Dest = new nfsetipos.CancelarNfseResposta();
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.ListaMensagemRetorno)) {
                Dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno(((nfse_gestaoiss.ListaMensagemRetorno)(orig.Item)), (ListaMensagemRetorno)Dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_gestaoiss.tcRetCancelamento)) {
                nfse_gestaoiss.tcRetCancelamento OrigRet = (nfse_gestaoiss.tcRetCancelamento)orig.Item;
                // A confirmation without NfseCancelamento returns Dest with Item still unset, so
                // the caller sees neither messages nor a confirmation.
                if (OrigRet.NfseCancelamento == null) return Dest;

                nfsetipos.RetCancelamento DestRet = new RetCancelamento();
                DestRet.NfseCancelamento = new tcCancelamentoNfse[1];
                DestRet.NfseCancelamento[0] = new tcCancelamentoNfse();
                DestRet.NfseCancelamento[0].versao = "2.00";
                nfsetipos.tcConfirmacaoCancelamento ConfDest = new tcConfirmacaoCancelamento();
                nfse_gestaoiss.tcCancelamentoNfse tcorig = OrigRet.NfseCancelamento;
                nfse_gestaoiss.tcConfirmacaoCancelamento ConforigCanc = tcorig.Confirmacao;

                if (ConforigCanc.Pedido != null && ConforigCanc.Pedido.InfPedidoCancelamento != null) {
                    ConfDest.Pedido = new tcPedidoCancelamento();
                    ConfDest.Pedido.InfPedidoCancelamento = new tcInfPedidoCancelamento();
                    nfsetipos.tcInfPedidoCancelamento tcinfpedCancDest = ConfDest.Pedido.InfPedidoCancelamento;
                    nfse_gestaoiss.tcInfPedidoCancelamento tcinfpedCancOrig = ConforigCanc.Pedido.InfPedidoCancelamento;
                    tcinfpedCancDest.Id = tcinfpedCancOrig.Id;
                    tcinfpedCancDest.CodigoCancelamento = tcinfpedCancOrig.CodigoCancelamento;
                    tcinfpedCancDest.CodigoCancelamentoSpecified = true;

                    if (tcinfpedCancOrig.IdentificacaoNfse != null) {
                        tcinfpedCancDest.IdentificacaoNfse = new tcIdentificacaoNfse();
                        if (tcinfpedCancOrig.IdentificacaoNfse.CpfCnpj != null) {
                            tcinfpedCancDest.IdentificacaoNfse.CpfCnpj = new tcCpfCnpj();
                            // The identification is always labelled Cnpj, whatever choice the
                            // source used; only the digits in Item are copied.
                            tcinfpedCancDest.IdentificacaoNfse.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                            tcinfpedCancDest.IdentificacaoNfse.CpfCnpj.Item = tcinfpedCancOrig.IdentificacaoNfse.CpfCnpj.Item;
                        }
                        tcinfpedCancDest.IdentificacaoNfse.InscricaoMunicipal = tcinfpedCancOrig.IdentificacaoNfse.InscricaoMunicipal;
                        tcinfpedCancDest.IdentificacaoNfse.CodigoMunicipio = tcinfpedCancOrig.IdentificacaoNfse.CodigoMunicipio;
                        tcinfpedCancDest.IdentificacaoNfse.Numero = tcinfpedCancOrig.IdentificacaoNfse.Numero;
                    }
                }

                ConfDest.DataHora = ConforigCanc.DataHora;
                DestRet.NfseCancelamento[0].Confirmacao = ConfDest;
                Dest.Item = DestRet;
            }
            return Dest;
        }

        /// <summary>
        /// Copies Codigo, Mensagem and Correcao of each message, keeping their order. With a null
        /// or empty source array it returns at once, and dest.MensagemRetorno keeps whatever it
        /// held before.
        /// </summary>
        private void ConverteListaMensagemRetorno(nfse_gestaoiss.ListaMensagemRetorno orig, nfsetipos.ListaMensagemRetorno dest) {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;
            dest.MensagemRetorno = new tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int c = 0; c < orig.MensagemRetorno.Length; c++) {
                dest.MensagemRetorno[c] = new tcMensagemRetorno();
                dest.MensagemRetorno[c].Codigo = orig.MensagemRetorno[c].Codigo;
                dest.MensagemRetorno[c].Mensagem = orig.MensagemRetorno[c].Mensagem;
                dest.MensagemRetorno[c].Correcao = orig.MensagemRetorno[c].Correcao;
            }
        }

        /// <summary>
        /// Works like ConverteListaMensagemRetorno, but each message also carries the number,
        /// series and type of the RPS it refers to, and Correcao is not copied.
        /// </summary>
        private void ConverteListaMensagemRetornoLote(nfse_gestaoiss.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetornoLote dest) {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;
            dest.MensagemRetorno = new tcMensagemRetornoLote[orig.MensagemRetorno.Length];
            for (int c = 0; c < orig.MensagemRetorno.Length; c++) {
                dest.MensagemRetorno[c] = new tcMensagemRetornoLote();
                dest.MensagemRetorno[c].IdentificacaoRps = new tcIdentificacaoRps();
                dest.MensagemRetorno[c].IdentificacaoRps.Numero = orig.MensagemRetorno[c].IdentificacaoRps.Numero;
                dest.MensagemRetorno[c].IdentificacaoRps.Serie = orig.MensagemRetorno[c].IdentificacaoRps.Serie;
                dest.MensagemRetorno[c].IdentificacaoRps.Tipo = orig.MensagemRetorno[c].IdentificacaoRps.Tipo;
                dest.MensagemRetorno[c].Codigo = orig.MensagemRetorno[c].Codigo;
                dest.MensagemRetorno[c].Mensagem = orig.MensagemRetorno[c].Mensagem;
            }
        }

        // copia o XML da NFSe
        private void ConverteNfse(nfse_gestaoiss.tcInfNfse nfseOrig, nfsetipos.tcInfNfse nfseDest) {
            // Copies a note's InfNfse from the service types into the generic ones, field by
            // field, skipping sections absent in the source. The provider's data is reduced to its
            // address in EnderecoPrestadorServico. When DeclaracaoPrestacaoServico is absent, the
            // method stops after the header, values, provider address and issuing body.
            nfseDest.Id = nfseOrig.Id;
            nfseDest.Numero = nfseOrig.Numero;
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            if (nfseOrig.NfseSubstituida != null) { 
                nfseDest.NfseSubstituida = nfseOrig.NfseSubstituida;
            }
            // OutrasInformacoes is always cleared rather than copied.
            nfseDest.OutrasInformacoes = null;
            if (nfseOrig.ValoresNfse != null) { 
                nfseDest.ValoresNfse = new tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculo = nfseOrig.ValoresNfse.BaseCalculo;
                nfseDest.ValoresNfse.BaseCalculoSpecified = nfseOrig.ValoresNfse.BaseCalculoSpecified;
                nfseDest.ValoresNfse.Aliquota = nfseOrig.ValoresNfse.Aliquota;
                nfseDest.ValoresNfse.AliquotaSpecified = nfseOrig.ValoresNfse.AliquotaSpecified;
                nfseDest.ValoresNfse.ValorIss = nfseOrig.ValoresNfse.ValorIss;
                nfseDest.ValoresNfse.ValorIssSpecified = nfseOrig.ValoresNfse.ValorIssSpecified;
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.ValoresNfse.ValorLiquidoNfse;
            }
            nfseDest.ValorCredito = nfseOrig.ValorCredito;
            nfseDest.ValorCreditoSpecified = nfseOrig.ValorCreditoSpecified;
            if (nfseOrig.PrestadorServico != null) { 
                nfseDest.EnderecoPrestadorServico = new nfsetipos.tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CodigoMunicipioSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.CodigoMunicipio;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Uf;
                int nfseDest_EnderecoPrestadorServico_CodigoPais = 0;
                // CodigoPais is text in the service types and an int in the generic ones. TryParse
                // gives 0 for text that is not a whole number, so 123 becomes 123 while an empty
                // or alphabetic code becomes 0.
                Int32.TryParse(nfseOrig.PrestadorServico.Endereco.CodigoPais, out nfseDest_EnderecoPrestadorServico_CodigoPais);
                nfseDest.EnderecoPrestadorServico.CodigoPais = nfseDest_EnderecoPrestadorServico_CodigoPais;
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep;
            }
            if (nfseOrig.OrgaoGerador != null) { 
                nfseDest.OrgaoGerador = new nfsetipos.tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }
            if (nfseOrig.DeclaracaoPrestacaoServico == null) return;
            nfseDest.DeclaracaoPrestacaoServico = new nfsetipos.tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new nfsetipos.tcInfDeclaracaoPrestacaoServico();
            nfsetipos.tcInfDeclaracaoPrestacaoServico infdPdest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            nfse_gestaoiss.tcInfDeclaracaoPrestacaoServico infdPOrig = nfseOrig.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            infdPdest.Rps = new tcInfRps();
            infdPdest.Rps.IdentificacaoRps = new tcIdentificacaoRps();
            infdPdest.Rps.IdentificacaoRps.Numero = infdPOrig.Rps.IdentificacaoRps.Numero;
            infdPdest.Rps.IdentificacaoRps.Serie = infdPOrig.Rps.IdentificacaoRps.Serie;
            infdPdest.Rps.IdentificacaoRps.Tipo = infdPOrig.Rps.IdentificacaoRps.Tipo;
            infdPdest.Rps.DataEmissao = infdPOrig.Rps.DataEmissao;
            // The RPS status is always written as 1 and RpsSubstituido as null, whatever the
            // service returned; only number, series, type and issue date come from the source.
            infdPdest.Rps.Status = 1;
            infdPdest.Rps.RpsSubstituido = null;
            infdPdest.Competencia = infdPOrig.Competencia;
            if (infdPOrig.Servico != null) { 
                infdPdest.Servico = new tcDadosServico();
                nfse_gestaoiss.tcDadosServico svcOrig = infdPOrig.Servico;
                nfsetipos.tcDadosServico svcdest3 = infdPdest.Servico;
                if (svcOrig.Valores != null) { 
                    infdPdest.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico();
                    nfse_gestaoiss.tcValoresDeclaracaoServico vlrOrig = svcOrig.Valores;
                    nfsetipos.tcValoresDeclaracaoServico vlrDest = svcdest3.Valores;
                    vlrDest.ValorServicos = vlrOrig.ValorServicos;
                    vlrDest.ValorDeducoesSpecified = vlrOrig.ValorDeducoesSpecified;
                    vlrDest.ValorDeducoes = vlrOrig.ValorDeducoes;
                    vlrDest.ValorPisSpecified = vlrOrig.ValorPisSpecified;
                    vlrDest.ValorPis = vlrOrig.ValorPis;
                    vlrDest.ValorCofinsSpecified = vlrOrig.ValorCofinsSpecified;
                    vlrDest.ValorCofins = vlrOrig.ValorCofins;
                    vlrDest.ValorInssSpecified = vlrOrig.ValorInssSpecified;
                    vlrDest.ValorInss = vlrOrig.ValorInss;
                    vlrDest.ValorIrSpecified = vlrOrig.ValorIrSpecified;
                    vlrDest.ValorIr = vlrOrig.ValorIr;
                    vlrDest.ValorCsllSpecified = vlrOrig.ValorCsllSpecified;
                    vlrDest.ValorCsll = vlrOrig.ValorCsll;
                    vlrDest.OutrasRetencoesSpecified = vlrOrig.OutrasRetencoesSpecified;
                    vlrDest.OutrasRetencoes = vlrOrig.OutrasRetencoes;
                    vlrDest.ValorIssSpecified = vlrOrig.ValorIssSpecified;
                    vlrDest.ValorIss = vlrOrig.ValorIss;
                    vlrDest.AliquotaSpecified = vlrOrig.AliquotaSpecified;
                    vlrDest.Aliquota = vlrOrig.Aliquota;
                    vlrDest.DescontoIncondicionadoSpecified = vlrOrig.DescontoIncondicionadoSpecified;
                    vlrDest.DescontoIncondicionado = vlrOrig.DescontoIncondicionado;
                    vlrDest.DescontoCondicionadoSpecified = vlrOrig.DescontoCondicionadoSpecified;
                    vlrDest.DescontoCondicionado = vlrOrig.DescontoCondicionado;
                }
                svcdest3.IssRetido = svcOrig.IssRetido;
                svcdest3.ResponsavelRetencaoSpecified = svcOrig.ResponsavelRetencaoSpecified;
                svcdest3.ResponsavelRetencao = svcOrig.ResponsavelRetencao;
                svcdest3.ItemListaServico = svcOrig.ItemListaServico;
                svcdest3.CodigoCnaeSpecified = svcOrig.CodigoCnaeSpecified;
                svcdest3.CodigoCnae = svcOrig.CodigoCnae;
                svcdest3.CodigoTributacaoMunicipio = svcOrig.CodigoTributacaoMunicipio;
                svcdest3.Discriminacao = svcOrig.Discriminacao;
                svcdest3.CodigoMunicipio = svcOrig.CodigoMunicipio;
                svcdest3.CodigoPais = svcOrig.CodigoPais;
                svcdest3.ExigibilidadeISS = svcOrig.ExigibilidadeISS;
                svcdest3.MunicipioIncidenciaSpecified = svcOrig.MunicipioIncidenciaSpecified;
                svcdest3.MunicipioIncidencia = svcOrig.MunicipioIncidencia;
                svcdest3.NumeroProcesso = svcOrig.NumeroProcesso;
            }
            if (infdPOrig.Prestador != null) { 
                infdPdest.Prestador = new tcIdentificacaoPrestador();
                infdPdest.Prestador.CpfCnpj = new tcCpfCnpj();
                // The provider is always labelled Cnpj, as in the cancel answer.
                infdPdest.Prestador.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                infdPdest.Prestador.CpfCnpj.Item = infdPOrig.Prestador.CpfCnpj.Item;
                infdPdest.Prestador.InscricaoMunicipal = infdPOrig.Prestador.InscricaoMunicipal;
            }
            if (infdPOrig.Tomador != null) { 
                infdPdest.Tomador = new tcDadosTomador();
                infdPdest.Tomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                infdPdest.Tomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                // The taker's choice is mapped the other way round from the send path: Cnpj stays
                // Cnpj and anything else becomes Cpf.
                infdPdest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = (infdPOrig.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_gestaoiss.ItemChoiceType.Cnpj) ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
                infdPdest.Tomador.IdentificacaoTomador.CpfCnpj.Item = infdPOrig.Tomador.IdentificacaoTomador.CpfCnpj.Item;
                infdPdest.Tomador.IdentificacaoTomador.InscricaoMunicipal = infdPOrig.Tomador.IdentificacaoTomador.InscricaoMunicipal;
                infdPdest.Tomador.RazaoSocial = infdPOrig.Tomador.RazaoSocial;
                if (infdPOrig.Tomador.Endereco != null) { 
                    infdPdest.Tomador.Endereco = new tcEndereco();
                    infdPdest.Tomador.Endereco.Endereco = infdPOrig.Tomador.Endereco.Endereco;
                    infdPdest.Tomador.Endereco.Numero = infdPOrig.Tomador.Endereco.Numero;
                    infdPdest.Tomador.Endereco.Complemento = infdPOrig.Tomador.Endereco.Complemento;
                    infdPdest.Tomador.Endereco.Bairro = infdPOrig.Tomador.Endereco.Bairro;
                    infdPdest.Tomador.Endereco.CodigoMunicipioSpecified = infdPOrig.Tomador.Endereco.CodigoMunicipioSpecified;
                    infdPdest.Tomador.Endereco.CodigoMunicipio = infdPOrig.Tomador.Endereco.CodigoMunicipio;
                    infdPdest.Tomador.Endereco.Uf = infdPOrig.Tomador.Endereco.Uf;
                    int tmpEndCodPais = 0;
                    // Same TryParse rule as for the provider's country code; Cep is turned into
                    // text with ToString.
                    Int32.TryParse(infdPOrig.Tomador.Endereco.CodigoPais, out tmpEndCodPais);
                    infdPdest.Tomador.Endereco.CodigoPais = tmpEndCodPais;
                    infdPdest.Tomador.Endereco.Cep = infdPOrig.Tomador.Endereco.Cep.ToString();
                }
                if (infdPOrig.Tomador.Contato != null) { 
                    infdPdest.Tomador.Contato = new tcContato();
                    infdPdest.Tomador.Contato.Email = infdPOrig.Tomador.Contato.Email;
                    infdPdest.Tomador.Contato.Telefone = infdPOrig.Tomador.Contato.Telefone;
                }
            }
            // Intermediary and construction data are always left out of the converted note.
            infdPdest.Intermediario = null;
            infdPdest.ConstrucaoCivil = null;
            infdPdest.RegimeEspecialTributacaoSpecified = infdPOrig.RegimeEspecialTributacaoSpecified;
            infdPdest.RegimeEspecialTributacao = infdPOrig.RegimeEspecialTributacao;
            infdPdest.OptanteSimplesNacional = infdPOrig.OptanteSimplesNacional;
            infdPdest.IncentivoFiscal = infdPOrig.IncentivoFiscal;
        }

        /// <summary>
        /// Sends xml as nfseDadosMsg inside a SOAP 1.2 envelope for the named operation and returns
        /// the response body as text. cnpj only serves to read the Timeout value from the
        /// configurator. For CancelarNfseRequest, an HTTP error body is returned as if it were an
        /// answer. For every other operation, an HTTP error reaches the caller as a WebException.
        /// </summary>
        private String Transmite(String url,
                                 System.Security.Cryptography.X509Certificates.X509Certificate2 certificado,
                                 String operacao,
                                 String xml,
                                 String cnpj) {
            // Both settings are process-wide. TLS 1.2 becomes the only protocol for later
            // connections made through ServicePointManager. The added callback accepts a server
            // certificate only when there are no policy errors.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.ServerCertificateValidationCallback += delegate(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

            System.Net.HttpWebRequest Http = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            // The client certificate goes on Http only for https addresses, matched in any letter
            // case because the url is lowercased first.
            if (url.ToLower().StartsWith("https")) {
                Http.ClientCertificates.Add(certificado);
            }
            // The fixed header and the payload are both wrapped in CDATA, so their markup travels
            // as text inside the SOAP body. A payload containing the CDATA end sequence would
            // close the section early. The nfse prefix is bound to the ABRASF namespace used for
            // the operation element.
            String tSoap = "<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:nfse=\"http://nfse.abrasf.org.br\">\n" +
                           "<soap:Header/>\n" +
                           "<soap:Body>\n" +
                           "<nfse:" + operacao + ">\n" +
                           "<nfseCabecMsg><![CDATA[" + CABECALHO + "]]></nfseCabecMsg>\n" +
                           "<nfseDadosMsg><![CDATA[" + xml + "]]></nfseDadosMsg>\n" +
                           "</nfse:" + operacao + ">\n" +
                    "</soap:Body>\n" +
                    "</soap:Envelope>";

            nfsecomum.Log.WriteLine("URL DO SOAP: " +url);
            nfsecomum.Log.WriteLine("soap: \n"+tSoap);
            // The cancel operation is handled in this branch and returns from inside it, so the
            // code after the branch runs for every other operation.
            if (operacao.Equals("CancelarNfseRequest")) { // este está diferente, peculiar
                // REGRAS DE CancelarNfse
                System.Net.HttpWebRequest tRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                // This branch names the action in a SOAPAction header. StreamWriter writes the
                // envelope in its default UTF-8 encoding, matching the declared charset.
                tRequest.Headers.Add("SOAPAction", "http://nfse.abrasf.org.br/CancelarNfse");
                tRequest.ContentType = "text/xml;charset=\"utf-8\"";
                tRequest.Method = "POST";
                String tRetorno = "";
                // The using blocks close the writer and the request stream before GetResponse,
                // which completes the upload.
                using (System.IO.Stream stream = tRequest.GetRequestStream()) {
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream)) {
                        writer.Write(tSoap);
                    }
                }

                try {
                    using (System.Net.WebResponse tResposta = tRequest.GetResponse()) {
                        using (System.IO.Stream tResponseStream = tResposta.GetResponseStream()) {
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(tResponseStream)) {
                                tRetorno = sr.ReadToEnd();
                                nfsecomum.Log.WriteLine(tRetorno);
                                return tRetorno;
                            }
                        }
                    }
                }
                // recupera o erro
                catch (System.Net.WebException e) {
                    // An HTTP error status raises WebException. Its response body is read and
                    // returned like a normal answer, so the caller must inspect the text to tell
                    // success from failure.
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(e.Response.GetResponseStream())) {
                        string text = sr.ReadToEnd();
                        nfsecomum.Log.WriteLine("Erro na resposta: " + text);
                        return text;
                    }
                }
            }
            // AQUI ESTÃO AS REGRAS DE ConsultarLote
            Http.Method = "POST";
            // The other operations send the envelope as text/xml with charset UTF-8 and no
            // SOAPAction header.
            Http.ContentType = "text/xml;charset=UTF-8";
            // aplicar o timeout do configurador para não cancelar os covis
            String soTempo = Funcoes.FunGenericas.BuscaComplementosConfigurador(cnpj, "Timeout");
            // Timeout is read as seconds. TryParse gives 0 for empty or non-numeric text, and only
            // values above 100 are applied, 100 seconds being HttpWebRequest's default. A setting
            // of 180 becomes 180000 ms, while 60 or 100 leave the default in place.
            soTempo = soTempo.Trim();
            int iTempo = 0;
            Int32.TryParse(soTempo, out iTempo);
            if (iTempo > 100) {
                int velho = Http.Timeout;
                Http.Timeout = iTempo * 1000;
                nfsecomum.Log.WriteLine("Timeout alterado de "+velho+" para: " + Http.Timeout);
            }
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            // The envelope is encoded once, so that ContentLength is the byte count rather than
            // the character count; accented text takes more bytes than characters.
            byte[] bytes = encoding.GetBytes(tSoap);
            Http.ContentLength = bytes.Length;
            System.IO.Stream requestStream = Http.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            // For these operations a non-success status makes GetResponse throw, and the exception
            // is not caught here. A successful body is read to the end by a StreamReader with its
            // default UTF-8 decoding.
            System.Net.WebResponse webResponse = Http.GetResponse();
            System.IO.StreamReader tReader = new System.IO.StreamReader(webResponse.GetResponseStream());
            String tTexto = tReader.ReadToEnd();
            tReader.Close();
            return tTexto;

        }
        private bool Situacao2(string resp) {
            return resp.Contains("E92");
        }

        #endregion
    }
}
