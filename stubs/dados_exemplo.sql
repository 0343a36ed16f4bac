-- Sample company for a try and for the tests (loaded after db/schema.sql): one company in the test environment
-- (nfe_tipo_ambiente 2; pasta_xml_nfe is made absolute by stubs/ambiente.sh), one user, three pending manifests of series 0 with route, vehicles, driver and documents.
insert into sist_estado (sigla, codigo_ibge, nome) values
    ('SC', 42, 'Santa Catarina'), ('PR', 41, 'Paraná'), ('RS', 43, 'Rio Grande do Sul'), ('SP', 35, 'São Paulo');

insert into sist_cidade (codigo, ibge, descricao, uf) values
    (1, 4209102, 'Joinville', 'SC'), (2, 4106902, 'Curitiba', 'PR'), (3, 4314902, 'Porto Alegre', 'RS'),
    (4, 3550308, 'São Paulo', 'SP'), (5, 3509502, 'Campinas', 'SP');

insert into sist_empresa (empresa, filial, razao_social, fantasia, cnpj, inscricao_estadual, insc_municipal, endereco, numero,
    bairro, cidade, cep, ddd_fone, fone, email, rntrc, pasta_xml_nfe, versao_mdfe, versao_licenca, nfe_certificado,
    nfe_tipo_ambiente, nfe_tipo_layout, nfe_sigla_ws)
values (1, 1, 'TRANSPORTES EXEMPLO LTDA', 'EXEMPLO CARGAS', '12345678000195', '254123456', '12345', 'RUA DAS FLORES', '100',
    'CENTRO', 1, '89201000', '47', '34330000', 'mdfe@exemplo.com.br', '12345678', 'xml', '1.0.0.0', '3.00',
    'TRANSPORTES EXEMPLO LTDA:12345678000195', 2, 1, 'RS');

insert into sist_usuario (codigo, login, nome, email) values (1, 'operador', 'OPERADOR DE EXPEDICAO', 'operador@exemplo.com.br');

insert into coml_veiculo values
    ('ABC1D23', '12345678901', 8000, 20000, 60, '03', '02', 'SC'),
    ('XYZ9K87', '10987654321', 6000, 25000, 80, '00', '02', 'SC');

insert into coml_motorista values (1, 'JOAO DA SILVA', '12345678909');

insert into coml_mdfe (empresa, filial, manifesto, serie, uf_carrega, cidade_carrega, uf_descarrega, cidade_descarrega, veiculo,
    reboque, motorista, tipo_carga, desc_prod_carga, valor_carga, peso_carga, resp_seguro, cnpjcpf_resp_seguro, nome_seguradora,
    cnpj_seguradora, apolice_seguro, averbacao_seguro, obs_contribuinte)
values
    (1, 1, 1001, '0', 'SC', 1, 'PR', 2, 'ABC1D23', 'XYZ9K87', 1, '05', 'PECAS AUTOMOTIVAS', 15000.50, 3200.5, '1', '12345678000195',
     'SEGURADORA EXEMPLO SA', '11222333000181', '1234567890', '000123', 'CARGA PALETIZADA'),
    (1, 1, 1002, '0', 'SC', 1, 'RS', 3, 'ABC1D23', null, 1, null, null, 8200.00, 1500, null, null, null, null, null, null, null),
    (1, 1, 1003, '0', 'SC', 1, 'SP', 4, 'ABC1D23', 'XYZ9K87', 1, '05', 'MOVEIS', 22000.00, 5100, null, null, null, null, null, null, null);

insert into coml_mdfe_percurso values (1, 1, 1003, '0', 1, 'PR');

insert into coml_mdfe_documento values
    (1, 1, 1001, '0', '42261298765432000110550010000123451123456785', 2, null),
    (1, 1, 1002, '0', '42261212345678000195570010000005011876543211', 3, '98765432000110'),
    (1, 1, 1003, '0', '42261298765432000110550010000123461123456790', 4, null),
    (1, 1, 1003, '0', '42261298765432000110550010000123471123456704', 5, null);
