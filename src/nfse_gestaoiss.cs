// The municipal web service's ABRASF 2.02 messages (http://www.abrasf.org.br/nfse.xsd), with only the
// members that plugin_gestaoiss reads or writes.
namespace nfse_gestaoiss {
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Each member name matches one element name allowed on tcCpfCnpj.Item, because XmlSerializer
    /// pairs them by name. IncludeInSchema = false keeps this enum out of a generated schema, since
    /// it only steers serialization.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType { Cnpj, Cpf }

    /// <summary>
    /// Each member must keep spelling one of the XmlElement names on EnviarLoteRpsResposta.Items,
    /// because XmlSerializer matches them by name to tell the entries of that array apart.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
    public enum ItemsChoiceType3 { DataRecebimento, ListaMensagemRetorno, NumeroLote, Protocolo }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCpfCnpj {
        /// <summary>
        /// Written as &lt;Cnpj&gt; or &lt;Cpf&gt; according to ItemElementName, and read back into
        /// this one string with ItemElementName set to the element found. ItemElementName defaults
        /// to Cnpj, the enum's first member, so a CPF must be set together with ItemElementName =
        /// Cpf.
        /// </summary>
        [XmlElement("Cnpj", typeof(string)), XmlElement("Cpf", typeof(string)), XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        /// <summary>
        /// Never written as an element of its own. It only selects the name under which Item is
        /// written.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcEndereco {
        public string Endereco;
        public string Numero;
        public string Complemento;
        public string Bairro;
        public int CodigoMunicipio;
        /// <summary>
        /// XmlSerializer writes CodigoMunicipio only while this flag is true, and sets it to true
        /// when the element is read. An int cannot be null, so the flag is how an absent code is
        /// told apart from 0. The same pairing holds for every field below that has a ...Specified
        /// partner.
        /// </summary>
        [XmlIgnore]
        public bool CodigoMunicipioSpecified;
        public string Uf;
        /// <summary>
        /// Kept as text here, while nfsetipos.tcEndereco.CodigoPais is an int, so copying between
        /// the two types needs a conversion.
        /// </summary>
        public string CodigoPais;
        public string Cep;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcContato {
        public string Telefone;
        public string Email;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoOrgaoGerador {
        public int CodigoMunicipio;
        public string Uf;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoRps {
        public string Numero;
        public string Serie;
        public sbyte Tipo;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoPrestador {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoTomador {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosTomador {
        public tcIdentificacaoTomador IdentificacaoTomador;
        public string RazaoSocial;
        public tcEndereco Endereco;
        public tcContato Contato;
    }

    /// <summary>
    /// Has no members. A non-null instance is written as an empty element, and a null field leaves
    /// the element out.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosIntermediario {
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosPrestador {
        public tcEndereco Endereco;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcIdentificacaoNfse {
        public string Numero;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
        /// <summary>
        /// Has no Specified flag, so it is always written, including the value 0.
        /// </summary>
        public int CodigoMunicipio;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresDeclaracaoServico {
        /// <summary>
        /// Only ValorServicos lacks a Specified flag and is always written. Every other value goes
        /// out only with its flag set, so copying a value without its flag drops it. Example:
        /// ValorIss = 12.50 with ValorIssSpecified false sends no &lt;ValorIss&gt;.
        /// </summary>
        public decimal ValorServicos;
        public decimal ValorDeducoes;
        [XmlIgnore]
        public bool ValorDeducoesSpecified;
        public decimal ValorPis;
        [XmlIgnore]
        public bool ValorPisSpecified;
        public decimal ValorCofins;
        [XmlIgnore]
        public bool ValorCofinsSpecified;
        public decimal ValorInss;
        [XmlIgnore]
        public bool ValorInssSpecified;
        public decimal ValorIr;
        [XmlIgnore]
        public bool ValorIrSpecified;
        public decimal ValorCsll;
        [XmlIgnore]
        public bool ValorCsllSpecified;
        public decimal OutrasRetencoes;
        [XmlIgnore]
        public bool OutrasRetencoesSpecified;
        public decimal ValorIss;
        [XmlIgnore]
        public bool ValorIssSpecified;
        public decimal Aliquota;
        [XmlIgnore]
        public bool AliquotaSpecified;
        public decimal DescontoIncondicionado;
        [XmlIgnore]
        public bool DescontoIncondicionadoSpecified;
        public decimal DescontoCondicionado;
        [XmlIgnore]
        public bool DescontoCondicionadoSpecified;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcValoresNfse {
        public decimal BaseCalculo;
        [XmlIgnore]
        public bool BaseCalculoSpecified;
        public decimal Aliquota;
        [XmlIgnore]
        public bool AliquotaSpecified;
        public decimal ValorIss;
        [XmlIgnore]
        public bool ValorIssSpecified;
        /// <summary>
        /// Always written, unlike the three flagged values above it.
        /// </summary>
        public decimal ValorLiquidoNfse;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDadosServico {
        public tcValoresDeclaracaoServico Valores;
        /// <summary>
        /// IssRetido, CodigoMunicipio and ExigibilidadeISS have no flags and are always written.
        /// ResponsavelRetencao, CodigoCnae and MunicipioIncidencia are written only when their
        /// flags are set. A null string field is left out.
        /// </summary>
        public sbyte IssRetido;
        public sbyte ResponsavelRetencao;
        [XmlIgnore]
        public bool ResponsavelRetencaoSpecified;
        public string ItemListaServico;
        public int CodigoCnae;
        [XmlIgnore]
        public bool CodigoCnaeSpecified;
        public string CodigoTributacaoMunicipio;
        public string Discriminacao;
        public int CodigoMunicipio;
        public string CodigoPais;
        public sbyte ExigibilidadeISS;
        public int MunicipioIncidencia;
        [XmlIgnore]
        public bool MunicipioIncidenciaSpecified;
        public string NumeroProcesso;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfRps {
        public tcIdentificacaoRps IdentificacaoRps;
        /// <summary>
        /// DataType "date" writes only year-month-day, so any time of day in the DateTime is lost.
        /// Reading such an element gives midnight.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime DataEmissao;
        public sbyte Status;
        public tcIdentificacaoRps RpsSubstituido;
        /// <summary>
        /// Written as an attribute of the element rather than as a child element. A null Id writes
        /// no attribute.
        /// </summary>
        [XmlAttribute(DataType = "ID")]
        public string Id;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico {
        public tcInfRps Rps;
        /// <summary>
        /// Same date-only form as tcInfRps.DataEmissao.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime Competencia;
        public tcDadosServico Servico;
        public tcIdentificacaoPrestador Prestador;
        public tcDadosTomador Tomador;
        public tcDadosIntermediario Intermediario;
        /// <summary>
        /// RegimeEspecialTributacao is written only with its flag set. OptanteSimplesNacional and
        /// IncentivoFiscal have no flags and are always written, 0 included.
        /// </summary>
        public sbyte RegimeEspecialTributacao;
        [XmlIgnore]
        public bool RegimeEspecialTributacaoSpecified;
        public sbyte OptanteSimplesNacional;
        public sbyte IncentivoFiscal;
        [XmlAttribute(DataType = "ID")]
        public string Id;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
    }

    /// <summary>
    /// XmlSerializer writes these elements in the order the fields are declared, so reordering
    /// fields here changes the element order of the message.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcLoteRps {
        /// <summary>
        /// The number travels as text. The caller must supply digits only, as the
        /// nonNegativeInteger type requires.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NumeroLote;
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
        /// <summary>
        /// Nothing here derives this count from ListaRps. It is written exactly as set, so the
        /// caller keeps it equal to ListaRps.Length.
        /// </summary>
        public int QuantidadeRps;
        /// <summary>
        /// Written as a &lt;ListaRps&gt; wrapper holding one &lt;Rps&gt; element per entry.
        /// IsNullable = false means a null entry is not written as a nil &lt;Rps&gt;.
        /// </summary>
        [XmlArrayItem("Rps", IsNullable = false)]
        public tcDeclaracaoPrestacaoServico[] ListaRps;
        [XmlAttribute(DataType = "ID")]
        public string Id;
        /// <summary>
        /// Both this and Id are attributes of the LoteRps element, not child elements.
        /// </summary>
        [XmlAttribute]
        public string versao;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfNfse {
        [XmlElement(DataType = "nonNegativeInteger")]
        public string Numero;
        public string CodigoVerificacao;
        /// <summary>
        /// With no DataType, this is read and written as a full xsd:dateTime with its time of day,
        /// unlike the date-only tcInfRps.DataEmissao.
        /// </summary>
        public DateTime DataEmissao;
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NfseSubstituida;
        public tcValoresNfse ValoresNfse;
        public decimal ValorCredito;
        [XmlIgnore]
        public bool ValorCreditoSpecified;
        public tcDadosPrestador PrestadorServico;
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
        [XmlAttribute(DataType = "ID")]
        public string Id;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcNfse {
        public tcInfNfse InfNfse;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCompNfse {
        public tcNfse Nfse;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetorno {
        public string Codigo;
        public string Mensagem;
        public string Correcao;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcMensagemRetornoLote {
        public tcIdentificacaoRps IdentificacaoRps;
        public string Codigo;
        public string Mensagem;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ListaMensagemRetorno {
        /// <summary>
        /// XmlElement on the array writes its entries as repeated &lt;MensagemRetorno&gt; children
        /// directly under this element, with no inner wrapper. An absent list reads as a null
        /// array.
        /// </summary>
        [XmlElement("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ListaMensagemRetornoLote {
        /// <summary>
        /// Same element name, MensagemRetorno, as in ListaMensagemRetorno. The type is decided by
        /// the enclosing element name, so these entries can also carry IdentificacaoRps.
        /// </summary>
        [XmlElement("MensagemRetorno")]
        public tcMensagemRetornoLote[] MensagemRetorno;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcInfPedidoCancelamento {
        public tcIdentificacaoNfse IdentificacaoNfse;
        public sbyte CodigoCancelamento;
        [XmlIgnore]
        public bool CodigoCancelamentoSpecified;
        [XmlAttribute(DataType = "ID")]
        public string Id;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcPedidoCancelamento {
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcConfirmacaoCancelamento {
        public tcPedidoCancelamento Pedido;
        public DateTime DataHora;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcCancelamentoNfse {
        public tcConfirmacaoCancelamento Confirmacao;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class tcRetCancelamento {
        public tcCancelamentoNfse NfseCancelamento;
    }

    /// <summary>
    /// The root element name comes from the class name, EnviarLoteRpsEnvio, in the ABRASF
    /// namespace.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class EnviarLoteRpsEnvio {
        public tcLoteRps LoteRps;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class EnviarLoteRpsResposta {
        /// <summary>
        /// The CLR type of each entry follows its element: DataRecebimento gives a DateTime,
        /// ListaMensagemRetorno gives a ListaMensagemRetorno, and NumeroLote and Protocolo give
        /// strings. Both of the last two are strings, so only ItemsElementName[i] tells them apart.
        /// Example: an answer holding only an error list gives Items = { ListaMensagemRetorno } and
        /// ItemsElementName = { ListaMensagemRetorno }.
        /// </summary>
        [XmlElement("DataRecebimento", typeof(DateTime)), XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno)), XmlElement("NumeroLote", typeof(string), DataType = "nonNegativeInteger"), XmlElement("Protocolo", typeof(string)), XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;
        /// <summary>
        /// Index i names the element of Items[i]. When writing, both arrays must have the same
        /// length and order.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarLoteRpsEnvio {
        public tcIdentificacaoPrestador Prestador;
        public string Protocolo;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarLoteRpsRespostaListaNfse {
        /// <summary>
        /// Each issued NFS-e appears as a repeated &lt;CompNfse&gt; directly under ListaNfse.
        /// </summary>
        [XmlElement("CompNfse")]
        public tcCompNfse[] CompNfse;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarLoteRpsResposta {
        public sbyte Situacao;
        /// <summary>
        /// Holds whichever of the three elements the answer carried, or null if none did. A reader
        /// tests its type, for example with "is ListaNfse...", to tell an error list from a list of
        /// notes. Situacao is always read, as a number.
        /// </summary>
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno)), XmlElement("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote)), XmlElement("ListaNfse", typeof(ConsultarLoteRpsRespostaListaNfse))]
        public object Item;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsEnvio {
        public tcIdentificacaoRps IdentificacaoRps;
        public tcIdentificacaoPrestador Prestador;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseRpsResposta {
        /// <summary>
        /// Either a tcCompNfse when the RPS has a note, or a ListaMensagemRetorno when it does not.
        /// The reader must test which type it holds.
        /// </summary>
        [XmlElement("CompNfse", typeof(tcCompNfse)), XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        public object Item;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseFaixaEnvioFaixa {
        /// <summary>
        /// Both bounds travel as text. Only digits fit the nonNegativeInteger type.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NumeroNfseInicial;
        [XmlElement(DataType = "nonNegativeInteger")]
        public string NumeroNfseFinal;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseFaixaEnvio {
        public tcIdentificacaoPrestador Prestador;
        public ConsultarNfseFaixaEnvioFaixa Faixa;
        /// <summary>
        /// A null Pagina leaves the element out of the request.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string Pagina;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    public class ConsultarNfseFaixaRespostaListaNfse {
        [XmlElement("CompNfse")]
        public tcCompNfse[] CompNfse;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class ConsultarNfseFaixaResposta {
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno)), XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
        public object Item;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseEnvio {
        public tcPedidoCancelamento Pedido;
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
    [XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
    public class CancelarNfseResposta {
        /// <summary>
        /// A RetCancelamento on success, or a ListaMensagemRetorno when the cancellation is
        /// refused.
        /// </summary>
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno)), XmlElement("RetCancelamento", typeof(tcRetCancelamento))]
        public object Item;
    }
}
