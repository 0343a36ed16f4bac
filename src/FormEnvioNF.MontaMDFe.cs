/*
 * Builds the XML of an MDF-e manifest for one manifest number and prepares the form's
 * batch-sending fields. enviaLote calls a chain of pkgNFE stored procedures in a fixed order,
 * turning each ref-cursor row into an XML fragment through mUtil. It then assembles the fragments
 * into the final document and writes the generated key back to coml_mdfe. Any failing step sets
 * _flagErroNota, adds a row to _formErroNF through dadosGradeResumo and returns an empty string.
 * intervaloNotas reads the pending manifest range and current lot into the text boxes, then lists
 * lots that were sent but not authorized so they can be queried.
 */
namespace QuavoVex
{using System;
    using System.Data;
    using System.Data.OracleClient;
    using System.Windows.Forms;
    public partial class FormEnvioNF : Form
    {
        /// <summary>
        /// Returns the full manifest XML, or "" after recording the failing step. The steps run in
        /// this order: key, route states, main vehicle, CT-e keys, trailers, note keys per
        /// municipality, insurance endorsements, then header and emitter. The order matters because
        /// later steps read values set by earlier ones. ide_v3 needs cMDF, cDV and infPercurso.
        /// tot_v3 needs qtCTe and qtNF. The tpEmit override needs chave_cte. rodo needs RNTRC,
        /// versaoModal, veicPrincipal and veicReboque.
        /// </summary>
        string enviaLote(int pManifesto)
        {
            string retorno;
            int cUF, tpAmb, tpEmit, mod, serie, nMDF;
            // These start at 0 and are set only when the key cursor returns a row, so ide_v3
            // receives 0 for both if it returns none.
            int cMDF = 0;
            int cDV = 0;
            int tpEmis, modal;
            string dhEmi_300, procEmi, verProc, UFIni, UFFim, cMunCarrega, xMunCarrega;
            // The string locals below are XML fragments. They start empty so that the +=
            // concatenations and the calls that receive them still work when a cursor returns no
            // rows.
            string tot_v3 = "";
            int qtCTe = 0, qtNF = 0;
            string versaoModal = "";
            string RNTRC = "";
            // codigoINT2020001 and descricaoINT2020001 are not assigned anywhere in this method,
            // so they reach infANTT_NT2020001 and rodo_v3 as empty strings.
            string codigoINT2020001 = "";
            string veicPrincipal = "";
            string veicReboque = "";
            string descricaoINT2020001 = "";
            string chassi = "";
            string capKG_Opc2 = "";
            string infCTe = "";
            string notas = "";
            string infMunDescarga = "";
            string mensagemChave = "";
            string infPercurso = "";
            string ide_v3 = "";
            string emit = "";
            string rodo = "";
            string infRespTec = "";
            string infAdic = "";
            string chMDFe = "";
            string seg = "";
            string seguroAverb = "";
            string cnpj = "";
            string agrupamento = "";


            // The session is set on Classe before any connection or command in this method is
            // created from it.
            Classe.Sessao = _sessaoAmbiente;
            OracleConnection conMDFe = Classe.ConexaoBanco();
            OracleConnection conMDFe2 = Classe.ConexaoBanco();

            // Every query step takes the same four keys (empresa, filial, manifesto, serie) and
            // returns its rows through a ref-cursor output parameter, which ExecuteReader then
            // reads.
            OracleCommand cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_chave");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_mdfe_chave", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();

                // If the cursor returned several rows, each one would recompute the key and the
                // last one would be kept. A failing row returns at once.
                while (readerMDFe.Read())
                {
                    string p_cUF = readerMDFe["cUF"].ToString();
                    string p_anoMDFe = readerMDFe["ano"].ToString();
                    string p_mesMDFe = readerMDFe["mes"].ToString();
                    cnpj = readerMDFe["cnpj"].ToString();
                    string p_modMDFe = readerMDFe["modelo"].ToString();
                    string p_serieMDFe = readerMDFe["serie"].ToString();
                    string p_nMDFe = readerMDFe["numero"].ToString();
                    string p_tpEmiMDFe = readerMDFe["tpemis"].ToString();
                    string p_cMDFe = readerMDFe["codigoseguranca"].ToString();
                    string p_cMDF = "";
                    string p_cDV = "";

                    // CriaChaveDFe builds the access key from UF, year, month, CNPJ, model,
                    // series, number, emission type and security code. It returns the message,
                    // cMDF, cDV and the full key through out parameters.
                    long retornoChave = mUtil.CriaChaveDFe(p_cUF, p_anoMDFe, p_mesMDFe, cnpj, p_modMDFe, p_serieMDFe,
                        p_nMDFe, p_tpEmiMDFe, p_cMDFe, out mensagemChave, out p_cMDF, out p_cDV, out chMDFe);

                    // Any return code other than 5601 counts as failure. The step returns ""
                    // before any later procedure is queried, so no partial XML is produced.
                    if (retornoChave != 5601)
                    {
                        _flagErroNota = true;
                        _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando chave MDFe DLL: ", mensagemChave, string.Empty);
                        return "";
                    }
                    // Convert.ToInt32 throws on an empty or non-numeric value. The catch below
                    // reports that as a key-generation error.
                    cMDF = Convert.ToInt32(p_cMDF);
                    cDV = Convert.ToInt32(p_cDV);
                    // The key is also kept in the form field _chaveMDFe, so other members of the
                    // form can see the key of the manifest built last.
                    _chaveMDFe = chMDFe;
                }
            }

            catch (Exception ex)
            {
                // After the return in this catch, the finally block still runs, so Dispose and
                // Close run again on the same objects.
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando chave MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }


            // Each later step creates a new connection and command but reuses the same variables.
            // The previous connection was closed in the preceding finally.
            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_PERCURSO");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_MDFE_PERCURSO", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();

                // There is one row per state on the route. Fragments are appended in cursor order,
                // so the order the procedure returns is the order of the route in the XML.
                while (readerMDFe.Read())
                {
                    string p_Perc = readerMDFe["UFPer"].ToString();

                    infPercurso += mUtil.infPercurso(p_Perc);

                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados do percurso MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }

            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_MODAL");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_MDFE_MODAL", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();

                // Each row replaces veicPrincipal, versaoModal and RNTRC, so with several rows
                // only the last row's vehicle and values are used. chassi and capKG_Opc2 are still
                // empty at this point.
                while (readerMDFe.Read())
                {
                    string p_xNomeCond = readerMDFe["xNome"].ToString();
                    string p_cpf = readerMDFe["CPF"].ToString();
                    string p_placa = readerMDFe["placa"].ToString();
                    string p_tara = readerMDFe["tara"].ToString();
                    string p_capKG = readerMDFe["capKG_Opc"].ToString();
                    string p_capM3 = readerMDFe["capM3_Opc"].ToString();
                    string p_tpRod = readerMDFe["tpRod"].ToString();
                    string p_tpCar = readerMDFe["tpCar"].ToString();
                    string p_UF = readerMDFe["UF"].ToString();
                    versaoModal = readerMDFe["versaoModal"].ToString();
                    RNTRC = readerMDFe["RNTRC"].ToString();

                    // The driver fragment is built from name and CPF and then embedded inside the
                    // main vehicle fragment.
                    string condutor = mUtil.condutor(p_xNomeCond, p_cpf);

                    veicPrincipal = mUtil.veicPrincipal_v3(chassi, p_placa, "", p_tara, p_capKG, p_capM3, capKG_Opc2,
                        condutor, p_tpRod, p_tpCar, p_UF);
                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados do modal MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }

            // These are declared outside the try because they are read after it. chave_cte is used
            // for the tpEmit override, and the contractor documents are used for contrato.
            string chave_cte = "";
            string cnpjContratante = "";
            string cpfContratante = "";
            string infANTT = "";
            string documentoContratante = "";
            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_CTE");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_MDFE_CTE", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                string codigoMunicipio = "";
                string municipio = "";
                string agrupamentoCTe = "";

                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();
                while (readerMDFe.Read())
                {
                    // The document is classified by length: more than 12 characters is treated as
                    // a CNPJ, anything shorter as a CPF. For example, a 14-digit value fills
                    // cnpjContratante and an 11-digit value fills cpfContratante. The other field
                    // is cleared each time, and the last row decides both.
                    documentoContratante = readerMDFe["cnpj"].ToString();
                    if (readerMDFe["cnpj"].ToString().Length > 12)
                    {
                        cnpjContratante = readerMDFe["cnpj"].ToString();
                        cpfContratante = "";
                    }
                    else
                    {
                        cpfContratante = readerMDFe["cnpj"].ToString();
                        cnpjContratante = "";
                    }

                    codigoMunicipio = readerMDFe["ibge"].ToString();
                    municipio = readerMDFe["descricao"].ToString();
                    chave_cte = readerMDFe["chave_cte"].ToString();

                    // Each CT-e key adds one fragment, and qtCTe counts the rows for the totals
                    // block built later by tot_v3.
                    infCTe += mUtil.infCTe_v3(chave_cte, "", "", "", "");

                    qtCTe += 1;
                }

                // After the loop, one unloading-municipality block is added. It holds every CT-e
                // fragment under the IBGE code and name of the last row. notas is still empty
                // here, so this block carries only CT-e. With no rows, municipio stays empty and
                // no block is added.
                if (municipio.Length > 0)
                {
                    infMunDescarga += mUtil.infMunDescarga(codigoMunicipio, municipio, infCTe, notas, agrupamentoCTe);
                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados das cte MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }

            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_MODAL_REBOQUE");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_MDFE_MODAL_REBOQUE", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();

                // Unlike the main vehicle, trailers are appended with +=, so every row adds its
                // own fragment. versaoModal and RNTRC are overwritten again by the last trailer
                // row, if any.
                while (readerMDFe.Read())
                {
                    string p_xNomeCond = readerMDFe["xNome"].ToString();
                    string p_cpf = readerMDFe["CPF"].ToString();
                    string p_placa = readerMDFe["placa"].ToString();
                    string p_tara = readerMDFe["tara"].ToString();
                    string p_capKG = readerMDFe["capKG_Opc"].ToString();
                    string p_capM3 = readerMDFe["capM3_Opc"].ToString();
                    string p_tpRod = readerMDFe["tpRod"].ToString();
                    string p_tpCar = readerMDFe["tpCar"].ToString();
                    string p_UF = readerMDFe["UF"].ToString();
                    versaoModal = readerMDFe["versaoModal"].ToString();
                    RNTRC = readerMDFe["RNTRC"].ToString();

                    string condutor = mUtil.condutor(p_xNomeCond, p_cpf);

                    veicReboque += mUtil.veicReboque_v3(chassi, p_placa, "", p_tara, p_capKG, p_capM3, capKG_Opc2,
                        p_tpCar, p_UF);
                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados do modal MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }

            // The contract fragment uses whichever contractor document the last CT-e row set. It
            // is blanked when no CT-e row supplied a document, for example when MDFE_CTE returned
            // no rows.
            string contrato = mUtil.infCont_NT2020001("", cpfContratante, cnpjContratante, "");
            if (documentoContratante.Length == 0)
            {
                contrato = "";
            }

            string pagamentosMDFe = "";

            // These are built only now because RNTRC and versaoModal may have been replaced by the
            // trailer step, and rodo needs both vehicle fragments.
            infANTT = mUtil.infANTT_NT2020001(RNTRC, codigoINT2020001, descricaoINT2020001, contrato, pagamentosMDFe);
            rodo = mUtil.rodo_v3(versaoModal, infANTT, veicPrincipal, veicReboque, "", descricaoINT2020001);

            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_NOTAS_IBGE");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_MDFE_NOTAS_IBGE", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                string codigoMunicipio = "";
                string municipio = "";

                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();
                // The outer cursor lists unloading municipalities. For each one, a second
                // connection, conMDFe2, runs MDFE_NOTAS filtered by that IBGE code while the outer
                // reader on conMDFe is still open.
                while (readerMDFe.Read())
                {
                    codigoMunicipio = readerMDFe["ibge"].ToString();
                    municipio = readerMDFe["descricao"].ToString();

                    // notas and agrupamento are reset for every municipality, so each block
                    // contains only its own notes.
                    notas = "";
                    agrupamento = "";

                    conMDFe2 = Classe.ConexaoBanco();
                    OracleCommand cmdNotas = Classe.ConexaoComando("pkgNFE.MDFE_NOTAS");
                    cmdNotas.Connection = conMDFe2;
                    cmdNotas.CommandType = System.Data.CommandType.StoredProcedure;

                    cmdNotas.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
                    cmdNotas.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
                    cmdNotas.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
                    cmdNotas.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
                    // The IBGE code read as a string is passed to a Number parameter.
                    cmdNotas.Parameters.Add("p_ibge", OracleType.Number, 50).Value = codigoMunicipio;
                    cmdNotas.Parameters.Add("cur_MDFE_NOTAS", OracleType.Cursor).Direction = ParameterDirection.Output;

                    try
                    {
                        conMDFe2.Open();

                        OracleDataReader readerNotas = Classe.DBReader();
                        readerNotas = cmdNotas.ExecuteReader();

                        while (readerNotas.Read())
                        {
                            // qtNF counts note rows across all municipalities. For example, 2
                            // notes in one city and 1 in another gives 3.
                            qtNF += 1;

                            string chaveNfe = readerNotas["chNFe"].ToString();
                            string segCodBarra = "";
                            string p_prod = "";
                            string cop_barras = "";

                            // The note row overwrites the code and name, so the block below uses
                            // the last note row's values. If the inner cursor is empty, the outer
                            // row's values are kept.
                            codigoMunicipio = readerNotas["ibge"].ToString();
                            municipio = readerNotas["descricao"].ToString();

                            notas += mUtil.infNFe_v3(chaveNfe, segCodBarra, p_prod, cop_barras, "");
                        }


                    }

                    catch (Exception ex)
                    {
                        cmdNotas.Dispose();
                        conMDFe2.Close();
                        conMDFe2.Dispose();

                        _flagErroNota = true;
                        _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados das notas MDFe : ", ex.Message, string.Empty);
                        // A failure here returns "" from the whole method. The inner finally and
                        // then the outer finally both still run.
                        return "";
                    }
                    finally
                    {
                        cmdNotas.Dispose();
                        conMDFe2.Close();
                    }

                    // One block per municipality row is appended after any CT-e block, with an
                    // empty CT-e list. It is appended even when the inner cursor returned no
                    // notes.
                    infMunDescarga += mUtil.infMunDescarga(codigoMunicipio, municipio, "", notas, agrupamento);
                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados das notas MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }

            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE_AVERBACAO");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_MDFE_AVERBACAO", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                string codAverbacao = "";

                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();

                // Each endorsement row adds one fragment to seguroAverb, which the insurance block
                // below prefers over the header's single value.
                while (readerMDFe.Read())
                {
                    codAverbacao = readerMDFe["AVERBACAO_SEGURO"].ToString();
                    seguroAverb += mUtil.nAver(codAverbacao);
                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando dados das averbações MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }


            string enviPred = "";
            string autXML = "";
            string qrCode = "";
            string urlChave = "";
            string infQrParam = "";

            conMDFe = Classe.ConexaoBanco();
            cmdMDFe = Classe.ConexaoComando("pkgNFE.MDFE");
            cmdMDFe.Connection = conMDFe;
            cmdMDFe.CommandType = System.Data.CommandType.StoredProcedure;

            cmdMDFe.Parameters.Add("p_empresa", OracleType.Number, 5).Value = _empresa;
            cmdMDFe.Parameters.Add("p_filial", OracleType.Number, 5).Value = _filial;
            cmdMDFe.Parameters.Add("p_manifesto", OracleType.Number, 50).Value = pManifesto;
            cmdMDFe.Parameters.Add("p_serie", OracleType.VarChar, 5).Value = _numeroSerie;
            cmdMDFe.Parameters.Add("cur_mdfe", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdMDFe.ExecuteReader();


                // The header cursor is expected to give one row. If it gives none, ide_v3, emit,
                // tot_v3, seg, infAdic and autXML stay empty and the final call still assembles a
                // document from empty pieces.
                while (readerMDFe.Read())
                {
                    cUF = Convert.ToInt32(readerMDFe["CUF"].ToString());
                    tpAmb = Convert.ToInt32(readerMDFe["TPAMB"].ToString());
                    tpEmit = Convert.ToInt32(readerMDFe["TPEMIT"].ToString());
                    // If the CT-e step returned at least one key (chave_cte taken from its last
                    // row), the emitter type read from the database is replaced by 1.
                    if (chave_cte.Length > 0)
                    {
                        tpEmit = 1;
                    }
                    mod = Convert.ToInt32(readerMDFe["MOD"].ToString());
                    serie = Convert.ToInt32(readerMDFe["SERIE"].ToString());
                    nMDF = Convert.ToInt32(readerMDFe["NMDF"].ToString());
                    modal = Convert.ToInt32(readerMDFe["MODAL"].ToString());
                    dhEmi_300 = readerMDFe["dhEmi_300"].ToString();
                    tpEmis = Convert.ToInt32(readerMDFe["TPEMIS"].ToString());
                    procEmi = readerMDFe["PROCEMI"].ToString();
                    verProc = readerMDFe["VERPROC"].ToString();
                    UFIni = readerMDFe["UFINI"].ToString();
                    UFFim = readerMDFe["UFFIM"].ToString();
                    cMunCarrega = readerMDFe["CMUNCARREGA"].ToString();
                    xMunCarrega = readerMDFe["XMUNCARREGA"].ToString();
                    cnpj = readerMDFe["CNPJ"].ToString();
                    string p_IE = readerMDFe["IE"].ToString();
                    string p_xNome = readerMDFe["XNOME"].ToString();
                    string p_xFant = readerMDFe["XFANT_OPC"].ToString();
                    string p_xLgr = readerMDFe["XLGR"].ToString();
                    string p_nro = readerMDFe["NRO"].ToString();
                    string p_xCpl = readerMDFe["XCPL_OPC"].ToString();
                    string p_xBairro = readerMDFe["XBAIRRO"].ToString();
                    string p_cMun = readerMDFe["CMUN"].ToString();
                    string p_xMun = readerMDFe["XMUN"].ToString();
                    string p_CEP = readerMDFe["CEP_OPC"].ToString();
                    string p_UF = readerMDFe["UF"].ToString();
                    string p_fone = readerMDFe["FONE_OPC"].ToString();
                    string p_email = readerMDFe["EMAIL_OPC"].ToString();
                    double p_vCarga = Convert.ToDouble(readerMDFe["vCarga"].ToString());
                    string p_cUnid = readerMDFe["cUnid"].ToString();
                    double p_qCarga = Convert.ToDouble(readerMDFe["qCarga"].ToString());
                    string p_tipo_carga = readerMDFe["tipo_carga"].ToString();
                    string p_descricao_produto = readerMDFe["desc_prod_carga"].ToString();
                    string p_ncm = "";
                    string p_cean = "";
                    // The load-info fragment receives p_CEP in both CEP positions and 0 for the
                    // four numeric arguments. It is then nested inside the predominant-product
                    // fragment.
                    string p_infLotacao = mUtil.infLotacao(p_CEP, 0, 0, p_CEP, 0, 0);
                    enviPred = mUtil.prodPred(p_tipo_carga, p_descricao_produto, p_ncm, p_cean, p_infLotacao);

                    int p_qteNFPAdic = 0;

                    // The totals use the counts accumulated earlier. For example, 2 CT-e rows and
                    // 3 note rows give tot_v3(2, 3, 0, ...) with the cargo value, unit and
                    // quantity from this row.
                    tot_v3 = mUtil.tot_v3(qtCTe, qtNF, p_qteNFPAdic, p_vCarga, p_cUnid, p_qCarga);

                    string infMunCarrega = mUtil.infMunCarrega(cMunCarrega, xMunCarrega);
                    string modEmisDFeImped = "";
                    string retira = "";

                    string p_RESP_SEGURO = readerMDFe["RESP_SEGURO"].ToString();
                    string nomeContrata = "";
                    string p_CNPJCPF_RESP_SEGURO = readerMDFe["CNPJCPF_RESP_SEGURO"].ToString();
                    string p_NOME_SEGURADORA = readerMDFe["NOME_SEGURADORA"].ToString();
                    string p_CNPJ_SEGURADORA = readerMDFe["CNPJ_SEGURADORA"].ToString();
                    string p_APOLICE_SEGURO = readerMDFe["APOLICE_SEGURO"].ToString();
                    string p_AVERBACAO_SEGURO = readerMDFe["AVERBACAO_SEGURO"].ToString();

                    // The insurance block is built only when a policy number exists. If
                    // MDFE_AVERBACAO already produced endorsements, those are used. Otherwise the
                    // header's AVERBACAO_SEGURO becomes the single endorsement.
                    if (p_APOLICE_SEGURO.Length > 0)
                    {
                        seguroAverb = seguroAverb.Length > 0 ? seguroAverb : mUtil.nAver(p_AVERBACAO_SEGURO);
                        seg = mUtil.seg(p_RESP_SEGURO, p_CNPJCPF_RESP_SEGURO, nomeContrata, p_NOME_SEGURADORA, p_CNPJ_SEGURADORA, p_APOLICE_SEGURO, seguroAverb);
                    }

                    // The identification block combines the key digits from the first step with
                    // this row's header fields, the loading municipality and the route fragment.
                    ide_v3 = mUtil.ide_v3(cUF, tpAmb, tpEmit, modEmisDFeImped, mod, serie, nMDF, cMDF, cDV, modal, dhEmi_300, tpEmis, procEmi, verProc, UFIni, UFFim, infMunCarrega, infPercurso, retira);

                    emit = mUtil.emit(cnpj, p_IE, p_xNome, p_xFant, p_xLgr, p_nro, p_xCpl, p_xBairro, p_cMun, p_xMun, p_CEP, p_UF, p_fone, p_email);

                    string p_xObs = readerMDFe["obs_fiscal"].ToString();
                    string p_infoContibuinte = readerMDFe["obs_contribuinte"].ToString();

                    infAdic = mUtil.infAdic(p_xObs, p_infoContibuinte);

                    // The authorized-download block is given only the emitter's CNPJ.
                    autXML = mUtil.autXML(cnpj, "");
                }
            }

            catch (Exception ex)
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();

                _flagErroNota = true;
                _formErroNF.dadosGradeResumo(pManifesto, _numeroSerie, "Gerando Identificação da MDFe : ", ex.Message, string.Empty);
                return "";
            }
            finally
            {
                cmdMDFe.Dispose();
                conMDFe.Close();
            }

            // The QR supplement is built from this base address, the manifest key and the company
            // certificate name. Only infQrParam is placed into the document; urlQrCode,
            // retornoSupl and urlChave are returned through out parameters and not read here.
            qrCode = "https://dfe-portal.svrs.rs.gov.br/mdfe/qrCode";

            string urlQrCode = "";
            int retornoSupl;
            infQrParam = mUtil.infMDFeSupl(qrCode, chMDFe, 1, _nomeCertificadoEmpresa, out urlQrCode, out retornoSupl, out urlChave);

            // The final XML is assembled with layout version "3.00". Fragments that no step
            // filled, such as infRespTec or seg without a policy, go in as empty strings.
            retorno = mUtil.MDFe_NT2020001("3.00", chMDFe, ide_v3, emit, rodo, infMunDescarga, seg, tot_v3, infRespTec, autXML, infAdic, "",
                    infQrParam, enviPred);


            // The key is saved only after the XML has been assembled. Single quotes in the key and
            // series are doubled so each value stays inside its SQL literal.
            OracleConnection conn2 = Classe.ConexaoBanco();
            string sqlChave = "UPDATE coml_mdfe "
                           + " SET chave_mdfe = '" + (chMDFe ?? string.Empty).Replace("'", "''") + "' "
                           + " WHERE empresa = " + _empresa
                           + " AND filial = " + _filial
                           + " AND manifesto = " + pManifesto
                           + " AND serie = '" + (_numeroSerie ?? string.Empty).Replace("'", "''") + "'";

            bool gravouChave = Classe.ExecutaDML(conn2, sqlChave);
            // A failed update only shows a message. The XML is still returned, so the caller
            // receives a document whose key may not be stored in coml_mdfe.
            if (!gravouChave)
            {
                MessageBox.Show("Não foi possível realizar a gravação da chave do manifesto " + pManifesto,
                    "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return retorno;
        }

        /// <summary>
        /// Resets the batch fields and then makes two queries. The first gives the pending manifest
        /// range and lot number for the text boxes and the generate button. The second fills
        /// cbConsultaLote with lots that were sent but are not yet authorized.
        /// </summary>
        void intervaloNotas()
        {
            int quantidadeNotas = 0;
            cbTpEmissao.SelectedIndex = 5;
            txtNFfinal.Focus();
            _idLote = 0;
            txtNFinicial.Text = string.Empty;
            txtNFfinal.Text = string.Empty;

            _numeroSerie = "0";
            if (_numeroSerie == "-1")
            {
                MessageBox.Show("Não foi possível encontrar a série padrão. Informe a mesma no parametro 160 do programa 2.",
                    "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                txtSerieLote.Text = _numeroSerie;
            }

            try
            {
                // Any exception from disposing the grid is swallowed by the empty catch, including
                // the case where _gridResumo is null or already disposed.
                _gridResumo.Dispose();
            }
            catch { }

            Classe.Sessao = _sessaoAmbiente;

            OracleConnection conMDFe = Classe.ConexaoBanco();
            OracleCommand cmdNotaFiscal = Classe.ConexaoComando("pkgnfe.nfe_intervalo_mdfe");
            cmdNotaFiscal.Connection = conMDFe;
            cmdNotaFiscal.CommandType = System.Data.CommandType.StoredProcedure;

            cmdNotaFiscal.Parameters.Add("p_empresa", OracleType.Number, 3).Value = _empresa;
            cmdNotaFiscal.Parameters.Add("p_filial", OracleType.Number, 3).Value = _filial;
            cmdNotaFiscal.Parameters.Add("p_serie", OracleType.VarChar, 2).Value = _numeroSerie;
            cmdNotaFiscal.Parameters.Add("cur_mdfe_intervalo", OracleType.Cursor).Direction = ParameterDirection.Output;

            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdNotaFiscal.ExecuteReader();
                // Only the first row is read. If the cursor returns no rows, reading nota_min
                // throws, and the catch shows the exception text.
                readerMDFe.Read();
                // An empty nota_min means there is nothing pending, so the final-number box and
                // the generate button are disabled.
                if (readerMDFe["nota_min"].ToString() == "")
                {
                    MessageBox.Show("Não existem Manifestos a serem enviados para a Receita Federal.", "MDFe Belvebex", 
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtNFfinal.Enabled = false;
                    btGerarNFeLote.Enabled = false;
                }
                else
                {
                    _notaInicial = Convert.ToInt32(readerMDFe["nota_min"].ToString());
                    _notaFinal = Convert.ToInt32(readerMDFe["nota_max"].ToString());
                    quantidadeNotas = Convert.ToInt32(readerMDFe["nota_media"].ToString());
                    _idLote = Convert.ToInt32(readerMDFe["lote"].ToString());
                    txtNFfinal.Enabled = true;
                    btGerarNFeLote.Enabled = true;
                }
                // The final number is capped by nota_media. For example, min 10, max 50 and
                // nota_media 30 give 10 to 30. When nothing is pending, quantidadeNotas stays 0,
                // so any positive _notaFinal left from an earlier call becomes 0.
                if (_notaFinal > quantidadeNotas)
                {
                    _notaFinal = quantidadeNotas;
                }
                txtNFinicial.Text = _notaInicial.ToString();
                txtNFfinal.Text = _notaFinal.ToString();
                // The group box caption shows the lot number, which is 0 when no lot was read.
                gbNFeLote.Text = " Lote " + _idLote.ToString() + " ";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "MDFe Belvebex", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                cmdNotaFiscal.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();
            }
            finally
            {
                cmdNotaFiscal.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();
            }

            // An empty series is turned into "-1" before it is sent to mdfe_verifica_lote.
            if (_numeroSerie == "")
            {
                _numeroSerie = "-1";
            }

            conMDFe = Classe.ConexaoBanco();
            cmdNotaFiscal = Classe.ConexaoComando("pkgnfe.mdfe_verifica_lote");
            cmdNotaFiscal.Connection = conMDFe;
            cmdNotaFiscal.CommandType = CommandType.StoredProcedure;

            cmdNotaFiscal.Parameters.Add("p_empresa", OracleType.Number, 3).Value = _empresa;
            cmdNotaFiscal.Parameters.Add("p_filial", OracleType.Number, 3).Value = _filial;
            cmdNotaFiscal.Parameters.Add("p_serie", OracleType.VarChar, 3).Value = _numeroSerie;
            cmdNotaFiscal.Parameters.Add("cur_mdfe_verifica_lote", OracleType.Cursor).Direction = ParameterDirection.Output;

            // The combo is cleared first so that repeated calls do not accumulate lot numbers.
            cbConsultaLote.Items.Clear();
            try
            {
                conMDFe.Open();

                OracleDataReader readerMDFe = Classe.DBReader();
                readerMDFe = cmdNotaFiscal.ExecuteReader();
                string _sLote = string.Empty;
                while (readerMDFe.Read())
                {
                    _sLote = readerMDFe["LOTE_NUMERO"].ToString();
                    cbConsultaLote.Items.Add(_sLote);
                }
                // _sLote holds the last lot number read. When it is non-empty, the consult
                // controls are enabled and the first listed lot is selected. Otherwise both
                // controls are disabled.
                if (_sLote != "")
                {
                    MessageBox.Show("Existem Lotes Enviados com Manifestos Não Autorizados.",
                        "MDFe Belvebex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    cbConsultaLote.Enabled = true;
                    btConsultaLote.Enabled = true;
                    cbConsultaLote.SelectedIndex = 0;
                }
                else
                {
                    cbConsultaLote.Enabled = false;
                    btConsultaLote.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // A space character is appended to the exception message before it is shown.
                MessageBox.Show(ex.Message + ' ', "MDFe Belvebex", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                cmdNotaFiscal.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();
            }
            finally
            {
                cmdNotaFiscal.Dispose();
                conMDFe.Close();
                conMDFe.Dispose();
            }
        }
    }
}
