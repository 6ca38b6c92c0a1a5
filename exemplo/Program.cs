// The integrator's part: creates the plug-in, holds it as nfsecomum.IPluginSolucao and calls it.
//   exemplo.exe Versao | RetornaURLs
//   exemplo.exe <operation> <request.xml> <url>
namespace exemplo {
    using System;
    using System.IO;
    using System.Xml.Serialization;

    static class Program {
        /// <summary>
        /// Deserializes the XML file into the given type, and the caller casts the result back. The
        /// reader is closed whether or not the read succeeds. A malformed file makes XmlSerializer
        /// throw InvalidOperationException, which ends in Main's catch.
        /// </summary>
        static object Le(Type tipo, string arquivo) {
            using (StreamReader leitor = new StreamReader(arquivo)) {
                return new XmlSerializer(tipo).Deserialize(leitor);
            }
        }

        /// <summary>
        /// Exit code 0 means the answer was printed. Exit code 1 covers any exception: a missing
        /// argument (IndexOutOfRangeException), an unreadable request file, or an error raised by
        /// the plug-in. Exit code 2 means an unknown operation name.
        /// </summary>
        static int Main(string[] args) {
            nfsecomum.IPluginSolucao plugin = new plugins.plugin_gestaoiss();
            string resposta = "", homologacao = "";
            try {
                switch (args[0]) {
                    case "Versao":
                        plugin.Versao(ref resposta);
                        break;
                    case "RetornaURLs":
                        plugin.RetornaURLs(ref resposta, ref homologacao);
                        // Example: production URL P and homologation URL H come out as two lines,
                        // "producao: P" and "homologacao: H".
                        resposta = "producao: " + resposta + Environment.NewLine + "homologacao: " + homologacao;
                        break;
                    case "BeltaroEnviarLoteRpsSincrono":
                        // No certificate is passed. By the interface's parameter names, the 1 and
                        // 0 are one attempt (tentativas) with an interval (intervalo) of 0.
                        plugin.BeltaroEnviarLoteRpsSincrono((nfsetipos.BeltaroEnviarLoteRpsEnvio)Le(typeof(nfsetipos.BeltaroEnviarLoteRpsEnvio), args[1]), args[2], null, 1, 0, ref resposta);
                        break;
                    case "BeltaroConsultarLoteRps":
                        plugin.BeltaroConsultarLoteRps((nfsetipos.BeltaroConsultarLoteRpsEnvio)Le(typeof(nfsetipos.BeltaroConsultarLoteRpsEnvio), args[1]), args[2], null, ref resposta);
                        break;
                    case "BeltaroConsultarNfseRps":
                        plugin.BeltaroConsultarNfseRps((nfsetipos.BeltaroConsultarNfseRpsEnvio)Le(typeof(nfsetipos.BeltaroConsultarNfseRpsEnvio), args[1]), args[2], null, ref resposta);
                        break;
                    case "BeltaroConsultarNfse":
                        plugin.BeltaroConsultarNfse((nfsetipos.BeltaroConsultarNfseEnvio)Le(typeof(nfsetipos.BeltaroConsultarNfseEnvio), args[1]), args[2], null, ref resposta);
                        break;
                    default:
                        Console.Error.WriteLine("Operação desconhecida: " + args[0]);
                        return 2;
                }
            }
            catch (Exception e) {
                Console.Error.WriteLine("ERRO: " + e.Message);
                return 1;
            }
            // Reached only after a case ends in break, so errors never print an empty answer to
            // standard output.
            Console.WriteLine(resposta);
            return 0;
        }
    }
}
