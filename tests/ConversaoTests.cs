namespace plugin_gestaoiss.Tests {
    using System;
    using nfsetipos;
    using Xunit;

    /// <summary>The public Converte* conversions.</summary>
    public partial class PluginTests {
        /// <summary>A lot of one RPS, its service in the provider's municipality, ISS not withheld.</summary>
        static BeltaroEnviarLoteRpsEnvio Lote() {
            // CodigoMunicipio equals the municipality in the provider address set in
            // ComplementoLote, which gives the same-municipality case the aliquota test starts
            // from. ExigibilidadeISS 2 lies outside the set 1, 6 and 7 that the incidence test
            // checks.
            tcDadosServico servico = new tcDadosServico {
                Valores = new tcValoresDeclaracaoServico { ValorServicos = 500m, Aliquota = 5m, AliquotaSpecified = true, ValorIss = 25m, ValorIssSpecified = true },
                IssRetido = 2, ItemListaServico = "01.07", Discriminacao = "Suporte", CodigoMunicipio = MUNICIPIO, ExigibilidadeISS = 2
            };
            // The RPS Id "15" is what the lot test expects to come out as "Rps15". The tomador is
            // given by CPF so the CPF/CNPJ test can see that choice kept.
            tcInfDeclaracaoPrestacaoServico inf = new tcInfDeclaracaoPrestacaoServico {
                Rps = new tcInfRps { Id = "15", IdentificacaoRps = new tcIdentificacaoRps { Numero = "10", Serie = "A", Tipo = 1 }, DataEmissao = new DateTime(2024, 1, 15), Status = 1 },
                Competencia = new DateTime(2024, 1, 15), Servico = servico, Prestador = Prestador(),
                Tomador = new tcDadosTomador { IdentificacaoTomador = new tcIdentificacaoTomador { CpfCnpj = new tcCpfCnpj { Item = "12345678909", ItemElementName = ItemChoiceType.Cpf } } }
            };
            // NumeroLote "3", not Id "L1", is what the converted lot's Id is expected to carry. Of
            // the three ComplementoServicos, two belong to RPS 10/A/1 and one to RPS 11, so the
            // NaoEnviaObservacao test can check that only matching complements are joined.
            return new BeltaroEnviarLoteRpsEnvio {
                EnviarLoteRpsEnvio = new EnviarLoteRpsEnvio { LoteRps = new tcLoteRps { Id = "L1", NumeroLote = "3", CpfCnpj = new tcCpfCnpj { Item = CNPJ }, InscricaoMunicipal = "12345", QuantidadeRps = 1, ListaRps = new[] { new tcDeclaracaoPrestacaoServico { InfDeclaracaoPrestacaoServico = inf } } } },
                ComplementoLote = new ComplementoLote { DadosPrestador = new tcDadosPrestador { Endereco = new tcEndereco { CodigoMunicipio = MUNICIPIO } } },
                ComplementoServicos = new[] {
                    new ComplementoServicos { IdentificacaoRps = new tcIdentificacaoRps { Numero = "10", Serie = "A", Tipo = 1 }, Servico = new tcDadosServico { Discriminacao = "Suporte", CodigoPais = "0132" } },
                    new ComplementoServicos { IdentificacaoRps = new tcIdentificacaoRps { Numero = "11", Serie = "A", Tipo = 1 }, Servico = new tcDadosServico { Discriminacao = "Outro RPS" } },
                    new ComplementoServicos { IdentificacaoRps = new tcIdentificacaoRps { Numero = "10", Serie = "A", Tipo = 1 }, Servico = new tcDadosServico { Discriminacao = "Matricula 123" } }
                }
            };
        }

        /// <summary>
        /// Reaches the service of the lot's only RPS so a test can change one field before
        /// converting. It mutates the lot passed in.
        /// </summary>
        static tcDadosServico Servico(BeltaroEnviarLoteRpsEnvio lote) {
            return lote.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico;
        }

        /// <summary>
        /// Converts the whole lot again on each call and keeps only the first declaration, so edits
        /// made through Servico between calls are seen.
        /// </summary>
        nfse_gestaoiss.tcInfDeclaracaoPrestacaoServico Converte(BeltaroEnviarLoteRpsEnvio lote) {
            return conversor.ConverteEnviarLoteRpsEnvio(lote).LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
        }

        [Fact]
        public void ConverteEnviarLoteRpsEnvio_Lote() {
            // The converted lot's Id is expected to be NumeroLote "3", and versao is expected to
            // be the fixed "2.02".
            nfse_gestaoiss.EnviarLoteRpsEnvio envio = conversor.ConverteEnviarLoteRpsEnvio(Lote());
            Assert.Equal("3", envio.LoteRps.Id);
            Assert.Equal("2.02", envio.LoteRps.versao);
            Assert.Equal(CNPJ, envio.LoteRps.CpfCnpj.Item);
            nfse_gestaoiss.tcInfDeclaracaoPrestacaoServico inf = envio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            // The declaration Id is "Rps" put in front of the source RPS Id "15".
            Assert.Equal("Rps15", inf.Id);
            Assert.Equal("10", inf.Rps.IdentificacaoRps.Numero);
            Assert.Equal(500m, inf.Servico.Valores.ValorServicos);
            Assert.Equal("Suporte", inf.Servico.Discriminacao);
            // "12345" is both the lot's registration and the one in Prestador(), so this only
            // shows that the value reaches the declaration.
            Assert.Equal("12345", inf.Prestador.InscricaoMunicipal);
        }

        [Fact]
        public void ConverteEnviarLoteRpsEnvio_AliquotaEValorIss() {
            // The service municipality equals the provider's here, so Aliquota and ValorIss are
            // expected to be left unspecified even though the source sets both.
            nfse_gestaoiss.tcValoresDeclaracaoServico mesmoMunicipio = Converte(Lote()).Servico.Valores;
            Assert.False(mesmoMunicipio.AliquotaSpecified);
            Assert.False(mesmoMunicipio.ValorIssSpecified);

            BeltaroEnviarLoteRpsEnvio fora = Lote();
            // Any other municipality code makes both values go out.
            Servico(fora).CodigoMunicipio = 3550308;
            nfse_gestaoiss.tcValoresDeclaracaoServico outroMunicipio = Converte(fora).Servico.Valores;
            Assert.True(outroMunicipio.AliquotaSpecified);
            Assert.True(outroMunicipio.ValorIssSpecified);

            // A configurator line reads CNPJ;key;value. Turning on SempreEnviaAliquota for this
            // provider sends both values even in the same municipality, with the source aliquota 5
            // carried as given.
            Configura(CNPJ + ";SempreEnviaAliquota;Sim");
            nfse_gestaoiss.tcValoresDeclaracaoServico sempre = Converte(Lote()).Servico.Valores;
            Assert.True(sempre.AliquotaSpecified);
            Assert.True(sempre.ValorIssSpecified);
            Assert.Equal(5m, sempre.Aliquota);
        }

        [Fact]
        public void ConverteEnviarLoteRpsEnvio_ResponsavelRetencao() {
            // With IssRetido 2, ResponsavelRetencao is not sent.
            Assert.False(Converte(Lote()).Servico.ResponsavelRetencaoSpecified);
            BeltaroEnviarLoteRpsEnvio retido = Lote();
            // IssRetido 1 with no ResponsavelRetencao in the source is expected to fill in 1.
            Servico(retido).IssRetido = 1;
            nfse_gestaoiss.tcDadosServico semResponsavel = Converte(retido).Servico;
            Assert.True(semResponsavel.ResponsavelRetencaoSpecified);
            Assert.Equal(1, semResponsavel.ResponsavelRetencao);
            // An explicit ResponsavelRetencao of 2 must pass through unchanged. The same lot is
            // converted again after the edit.
            Servico(retido).ResponsavelRetencao = 2;
            Assert.Equal(2, Converte(retido).Servico.ResponsavelRetencao);
        }

        [Fact]
        public void ConverteEnviarLoteRpsEnvio_NaoEnviaObservacaoJuntaOsComplementosDoRps() {
            // The value is written in lower case "sim" here but "Sim" in the aliquota test, and
            // both must turn the setting on.
            Configura(CNPJ + ";NaoEnviaObservacao;sim");
            // The discriminations of the complements matching RPS 10/A/1 are joined with "; " in
            // list order, giving "Suporte; Matricula 123". The RPS 11 entry, "Outro RPS", is left
            // out.
            Assert.Equal("Suporte; Matricula 123", Converte(Lote()).Servico.Discriminacao);
        }

        [Fact]
        public void ConverteEnviarLoteRpsEnvio_MunicipioIncidenciaSoPara1_6e7_CodigoPaisPara4() {
            BeltaroEnviarLoteRpsEnvio lote = Lote();
            // ExigibilidadeISS 2 from Lote leaves MunicipioIncidencia out.
            Assert.False(Converte(lote).Servico.MunicipioIncidenciaSpecified);
            // The same lot is mutated on each pass. Each of 1, 6 and 7 must send the service's
            // CodigoMunicipio as the incidence municipality.
            foreach (sbyte exigibilidade in new sbyte[] { 1, 6, 7 }) {
                Servico(lote).ExigibilidadeISS = exigibilidade;
                nfse_gestaoiss.tcDadosServico servico = Converte(lote).Servico;
                Assert.True(servico.MunicipioIncidenciaSpecified);
                Assert.Equal(MUNICIPIO, servico.MunicipioIncidencia);
            }
            // ExigibilidadeISS is still 7 from the loop, so CodigoPais is expected to be absent.
            Assert.Null(Converte(lote).Servico.CodigoPais);
            Servico(lote).ExigibilidadeISS = 4;
            // With ExigibilidadeISS 4, CodigoPais "0132" from the first complement matching RPS
            // 10/A/1 is expected.
            Assert.Equal("0132", Converte(lote).Servico.CodigoPais);
        }

        [Fact]
        public void ConverteEnviarLoteRpsEnvio_CpfECnpjSeparados() {
            BeltaroEnviarLoteRpsEnvio lote = Lote();
            // Only the lot's CpfCnpj choice is switched to Cpf.
            lote.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.ItemElementName = ItemChoiceType.Cpf;
            nfse_gestaoiss.EnviarLoteRpsEnvio envio = conversor.ConverteEnviarLoteRpsEnvio(lote);
            Assert.Equal(nfse_gestaoiss.ItemChoiceType.Cpf, envio.LoteRps.CpfCnpj.ItemElementName);
            nfse_gestaoiss.tcInfDeclaracaoPrestacaoServico inf = envio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            // The provider keeps Cnpj and the tomador keeps Cpf, so each CpfCnpj must be mapped on
            // its own and not copied from the lot's.
            Assert.Equal(nfse_gestaoiss.ItemChoiceType.Cnpj, inf.Prestador.CpfCnpj.ItemElementName);
            Assert.Equal(nfse_gestaoiss.ItemChoiceType.Cpf, inf.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName);
        }

        [Fact]
        public void ConverteCancelarNfseEnvio_Pedido() {
            BeltaroCancelarNfseEnvio pedido = new BeltaroCancelarNfseEnvio { CancelarNfseEnvio = new CancelarNfseEnvio { Pedido = new tcPedidoCancelamento { InfPedidoCancelamento = new tcInfPedidoCancelamento {
                Id = "C1", CodigoCancelamento = 2,
                IdentificacaoNfse = new tcIdentificacaoNfse { Numero = "1", CpfCnpj = new tcCpfCnpj { Item = "12345678909", ItemElementName = ItemChoiceType.Cpf }, InscricaoMunicipal = "12345", CodigoMunicipio = MUNICIPIO } } } } };
            // The request has the same nesting on both sides, so only its innermost part is
            // compared.
            nfse_gestaoiss.tcInfPedidoCancelamento inf = conversor.ConverteCancelarNfseEnvio(pedido).Pedido.InfPedidoCancelamento;
            Assert.Equal("C1", inf.Id);
            Assert.Equal(2, inf.CodigoCancelamento);
            // CodigoCancelamentoSpecified must be set, or XmlSerializer would leave
            // CodigoCancelamento out of the XML.
            Assert.True(inf.CodigoCancelamentoSpecified);
            Assert.Equal("1", inf.IdentificacaoNfse.Numero);
            Assert.Equal(nfse_gestaoiss.ItemChoiceType.Cpf, inf.IdentificacaoNfse.CpfCnpj.ItemElementName);
            Assert.Equal(MUNICIPIO, inf.IdentificacaoNfse.CodigoMunicipio);
        }

        [Fact]
        public void ConverteConsultarLoteRpsResposta_NotaComSeusValores() {
            ConsultarLoteRpsResposta resposta = conversor.ConverteConsultarLoteRpsResposta(Le<nfse_gestaoiss.ConsultarLoteRpsResposta>(ConsultaLote("1001")));
            Assert.Equal(4, resposta.Situacao);
            tcInfNfse nfse = ((ConsultarLoteRpsRespostaListaNfse)resposta.Item).CompNfse[0].Nfse.InfNfse;
            Assert.Equal("1", nfse.Numero);
            // The provider address codes and the PIS value come from the service's data and show
            // that deeply nested values survive the conversion.
            Assert.Equal(4115200, nfse.EnderecoPrestadorServico.CodigoMunicipio);
            Assert.Equal(1058, nfse.EnderecoPrestadorServico.CodigoPais);
            Assert.Equal(1.50m, nfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis);
        }

        [Fact]
        public void ConverteConsultarLoteRpsResposta_MensagensDoLoteComORps() {
            // An inline reply of type ListaMensagemRetornoLote, in which each message names the
            // RPS it refers to.
            ConsultarLoteRpsResposta resposta = conversor.ConverteConsultarLoteRpsResposta(Le<nfse_gestaoiss.ConsultarLoteRpsResposta>(
                "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>3</Situacao><ListaMensagemRetornoLote><MensagemRetorno>"
                + "<IdentificacaoRps><Numero>10</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><Codigo>E31</Codigo><Mensagem>Aliquota invalida</Mensagem>"
                + "</MensagemRetorno></ListaMensagemRetornoLote></ConsultarLoteRpsResposta>"));
            Assert.Equal(3, resposta.Situacao);
            // Item is expected to be the ListaMensagemRetornoLote choice, with the RPS
            // identification kept and Tipo read as the number 1.
            tcMensagemRetornoLote mensagem = ((ListaMensagemRetornoLote)resposta.Item).MensagemRetorno[0];
            Assert.Equal("E31", mensagem.Codigo);
            Assert.Equal("Aliquota invalida", mensagem.Mensagem);
            Assert.Equal("10", mensagem.IdentificacaoRps.Numero);
            Assert.Equal("A", mensagem.IdentificacaoRps.Serie);
            Assert.Equal(1, mensagem.IdentificacaoRps.Tipo);
        }

        [Fact]
        public void ConverteConsultarNfseRpsResposta_ValoresDaNota() {
            ConsultarNfseRpsResposta resposta = conversor.ConverteConsultarNfseRpsResposta(Le<nfse_gestaoiss.ConsultarNfseRpsResposta>(ConsultaRps("10")));
            tcInfNfse nfse = ((tcCompNfse)resposta.Item).Nfse.InfNfse;
            Assert.Equal("AB12CD34", nfse.CodigoVerificacao);
            tcDadosServico servico = nfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico;
            // Values present in the reply must set their Specified flags on the way back, here PIS
            // and the retention party.
            Assert.True(servico.Valores.ValorPisSpecified);
            Assert.Equal(1.50m, servico.Valores.ValorPis);
            Assert.Equal(5m, servico.Valores.Aliquota);
            Assert.Equal(25.00m, servico.Valores.ValorIss);
            Assert.True(servico.ResponsavelRetencaoSpecified);
            Assert.Equal(1, servico.ResponsavelRetencao);
        }

        [Fact]
        public void ConverteConsultarNfseResposta_PrimeiraNotaDaFaixa() {
            // The range 2 to 2 returns only note 2, which is expected to come from RPS 11.
            ConsultarNfseFaixaResposta resposta = conversor.ConverteConsultarNfseResposta(Le<nfse_gestaoiss.ConsultarNfseFaixaResposta>(ConsultaFaixa("2", "2")));
            tcInfNfse nfse = ((ConsultarNfseFaixaRespostaListaNfse)resposta.Item).CompNfse[0].Nfse.InfNfse;
            Assert.Equal("2", nfse.Numero);
            Assert.Equal("11", nfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);
        }

        [Fact]
        public void ConverteCancelarNfseResposta_ConfirmacaoOuNada() {
            // A confirmation that carries DataHora and echoes the cancel request with the
            // provider's CNPJ.
            CancelarNfseResposta resposta = conversor.ConverteCancelarNfseResposta(Le<nfse_gestaoiss.CancelarNfseResposta>(
                "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><RetCancelamento><NfseCancelamento><Confirmacao><Pedido><InfPedidoCancelamento Id=\"C1\">"
                + "<IdentificacaoNfse><Numero>1</Numero><CpfCnpj><Cnpj>11222333000181</Cnpj></CpfCnpj><InscricaoMunicipal>12345</InscricaoMunicipal><CodigoMunicipio>4115200</CodigoMunicipio></IdentificacaoNfse>"
                + "<CodigoCancelamento>2</CodigoCancelamento></InfPedidoCancelamento></Pedido><DataHora>2024-02-01T09:00:00</DataHora></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>"));
            // Item is expected to be the RetCancelamento choice, and its first NfseCancelamento
            // holds the confirmation.
            tcConfirmacaoCancelamento confirmacao = ((RetCancelamento)resposta.Item).NfseCancelamento[0].Confirmacao;
            Assert.Equal(new DateTime(2024, 2, 1, 9, 0, 0), confirmacao.DataHora);
            Assert.Equal("C1", confirmacao.Pedido.InfPedidoCancelamento.Id);
            Assert.Equal(2, confirmacao.Pedido.InfPedidoCancelamento.CodigoCancelamento);
            Assert.Equal("1", confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            Assert.Equal(CNPJ, confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item);

            // An empty RetCancelamento with no NfseCancelamento is expected to turn into a null
            // Item, not an empty RetCancelamento.
            Assert.Null(conversor.ConverteCancelarNfseResposta(Le<nfse_gestaoiss.CancelarNfseResposta>(
                "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><RetCancelamento /></CancelarNfseResposta>")).Item);
        }
    }
}
