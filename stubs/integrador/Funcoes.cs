// Stand-in for the integrator's library Funcoes: the configurator's settings and the CompNfse extraction.
namespace Funcoes {
    using System;
    using System.Text;
    using System.Xml;

    public static class FunGenericas {
        /// <summary>The configurator's settings file in the working directory: lines "CNPJ;Setting;Value".</summary>
        public const string CONFIGURADOR = "configurador.txt";

        /// <summary>That company's setting, or "" when the file or the setting is absent.</summary>
        public static string BuscaComplementosConfigurador(string cnpj, string chave) {
            if (!System.IO.File.Exists(CONFIGURADOR)) return "";
            foreach (string linha in System.IO.File.ReadAllLines(CONFIGURADOR)) {
                string[] partes = linha.Split(new[] { ';' }, 3);
                if (partes.Length == 3 && partes[0].Trim() == cnpj && partes[1].Trim().Equals(chave, StringComparison.OrdinalIgnoreCase)) {
                    return partes[2];
                }
            }
            return "";
        }

        /// <summary>The CompNfse elements of the service's answer, as XML text one after another.</summary>
        public static string MontaCompNfse(string xml, string cnpj) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            StringBuilder texto = new StringBuilder();
            foreach (XmlNode comp in doc.GetElementsByTagName("CompNfse", "*")) {
                texto.Append(comp.OuterXml);
            }
            return texto.ToString();
        }
    }
}
