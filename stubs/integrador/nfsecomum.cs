// Stand-in for the integrator's library nfsecomum: the plug-in interface, its log and its routines.
namespace nfsecomum {
    using System;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>What the integrator holds a plug-in by.</summary>
    public interface IPluginSolucao {
        void Versao(ref string versao);
        void RetornaURLs(ref string producao, ref string homologacao);
        void BeltaroEnviarLoteRpsSincrono(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
        void BeltaroConsultarLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfseRps(nfsetipos.BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfse(nfsetipos.BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }

    /// <summary>The integrator's log: the file integrador.log in the working directory.</summary>
    public static class Log {
        public const string ARQUIVO = "integrador.log";
        private static readonly object trava = new object();

        public static void WriteLine(string linha) {
            lock (trava) {
                System.IO.File.AppendAllText(ARQUIVO, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + linha + Environment.NewLine);
            }
        }
    }

    public static class Rotinas {
        /// <summary>Tells the integrator that the plug-in does not offer the operation.</summary>
        public static string OperacaoNaoImplementada(string operacao) {
            Log.WriteLine("Operação não implementada neste plug-in: " + operacao);
            throw new NotImplementedException("Operação não implementada neste plug-in: " + operacao);
        }
    }
}
