-- Company database of MDFe Belvebex: the tables the program reads and writes and the package pkgnfe
-- (one function per package procedure, returning the columns of its cursor).
-- Loaded into PostgreSQL with orafce (schema oracle on the search_path, datestyle 'ISO, DMY'): see stubs/ambiente.sh.
drop schema if exists pkgnfe cascade;
drop table if exists coml_mdfe_documento, coml_mdfe_percurso, coml_mdfe, coml_veiculo, coml_motorista,
    sist_usuario, sist_empresa, sist_cidade, sist_estado cascade;

create table sist_estado (
    sigla        varchar(2) primary key,
    codigo_ibge  integer not null,
    nome         varchar(40)
);

create table sist_cidade (
    codigo     integer primary key,
    ibge       integer not null,
    descricao  varchar(60) not null,
    uf         varchar(2) not null references sist_estado
);

create table sist_empresa (
    empresa             integer,
    filial              integer,
    razao_social        varchar(60),
    fantasia            varchar(60),
    cnpj                varchar(14),
    inscricao_estadual  varchar(14),
    insc_municipal      varchar(20),
    endereco            varchar(60),
    numero              varchar(10),
    complemento         varchar(60),
    bairro              varchar(60),
    cidade              integer references sist_cidade,
    cep                 varchar(8),
    ddd_fone            varchar(3),
    fone                varchar(10),
    email               varchar(60),
    rntrc               varchar(8),
    pasta_xml_nfe       varchar(200),
    versao_mdfe         varchar(20),
    versao_licenca      varchar(10),
    nfe_certificado     varchar(200),
    nfe_tipo_ambiente   integer default 2,
    nfe_tipo_layout     integer default 1,
    nfe_sigla_ws        varchar(10),
    nfe_proxy           varchar(60),
    nfe_usuario_proxy   varchar(60),
    nfe_senha_proxy     varchar(60),
    nfe_licenca_mdfe    varchar(200),
    primary key (empresa, filial)
);

create table sist_usuario (
    codigo  integer primary key,
    login   varchar(30) not null,
    nome    varchar(60),
    email   varchar(60)
);

create table coml_veiculo (
    placa            varchar(7) primary key,
    renavam          varchar(11),
    tara             integer,
    capacidade_kg    integer,
    capacidade_m3    integer,
    tipo_rodado      varchar(2),
    tipo_carroceria  varchar(2),
    uf               varchar(2)
);

create table coml_motorista (
    codigo  integer primary key,
    nome    varchar(60) not null,
    cpf     varchar(11) not null
);

-- situacao: 0 emitido/autorizado, 1 cancelado, 2 encerrado
create table coml_mdfe (
    empresa                     integer,
    filial                      integer,
    manifesto                   integer,
    serie                       varchar(3),
    data_emissao                timestamp not null default localtimestamp(0),
    situacao                    integer not null default 0,
    tipo_emitente               integer not null default 2,
    uf_carrega                  varchar(2),
    cidade_carrega              integer references sist_cidade,
    uf_descarrega               varchar(2),
    cidade_descarrega           integer references sist_cidade,
    veiculo                     varchar(7) references coml_veiculo,
    reboque                     varchar(7) references coml_veiculo,
    motorista                   integer references coml_motorista,
    tipo_carga                  varchar(2),
    desc_prod_carga             varchar(120),
    valor_carga                 numeric(15,2),
    unidade_carga               varchar(2) default '01',
    peso_carga                  numeric(15,4),
    resp_seguro                 varchar(1),
    cnpjcpf_resp_seguro         varchar(14),
    nome_seguradora             varchar(60),
    cnpj_seguradora             varchar(14),
    apolice_seguro              varchar(20),
    averbacao_seguro            varchar(40),
    obs_fiscal                  varchar(2000),
    obs_contribuinte            varchar(5000),
    chave_mdfe                  varchar(44),
    lote_numero                 integer,
    recibo                      varchar(20),
    data_recibo                 varchar(30),
    mdfe_autorizada             varchar(1),
    protocolo                   varchar(20),
    numero_protocolo            varchar(20),
    data_protocolo              varchar(30),
    xml_assinado                text,
    xml_procmdfe                text,
    codigo_barras_mdfe          bytea,
    impressa                    varchar(1),
    data_cancelamento           varchar(30),
    data_protocolo_canc         varchar(30),
    protocolo_cancelamento      varchar(20),
    justificativa_cancelamento  varchar(255),
    xml_cancmdfe                text,
    data_encerramento           varchar(30),
    data_protocolo_encerra      varchar(30),
    protocolo_encerramento      varchar(20),
    xml_encerramento            text,
    primary key (empresa, filial, manifesto, serie)
);

-- UFs de percurso entre a de carregamento e a de descarregamento
create table coml_mdfe_percurso (
    empresa    integer,
    filial     integer,
    manifesto  integer,
    serie      varchar(3),
    ordem      integer,
    uf         varchar(2) not null references sist_estado,
    primary key (empresa, filial, manifesto, serie, ordem)
);

-- Documentos do manifesto: CT-e (modelo 57) e NF-e (modelo 55), pela chave
create table coml_mdfe_documento (
    empresa            integer,
    filial             integer,
    manifesto          integer,
    serie              varchar(3),
    chave              varchar(44),
    cidade_descarrega  integer not null references sist_cidade,
    cnpj_contratante   varchar(14),
    primary key (empresa, filial, manifesto, serie, chave)
);

create schema pkgnfe;

create function pkgnfe.nfe_server(p_empresa numeric, p_filial numeric)
returns table (nfe_tipo_ambiente integer, nfe_tipo_layout integer, nfe_certificado varchar, nfe_sigla_ws varchar,
    nfe_estado varchar, nfe_proxy varchar, nfe_usuario_proxy varchar, nfe_senha_proxy varchar, nfe_licenca_mdfe varchar,
    cnpj_empresa_prestadora varchar, insc_municipal varchar, codigo_ibge_estado integer, codigo_ibge_empresa integer,
    versao_licenca varchar, versao_mdfe varchar)
language sql as $$
    select e.nfe_tipo_ambiente, e.nfe_tipo_layout, e.nfe_certificado, e.nfe_sigla_ws, c.uf, e.nfe_proxy, e.nfe_usuario_proxy,
           e.nfe_senha_proxy, e.nfe_licenca_mdfe, e.cnpj, e.insc_municipal, u.codigo_ibge, c.ibge, e.versao_licenca, e.versao_mdfe
      from sist_empresa e
      join sist_cidade c on c.codigo = e.cidade
      join sist_estado u on u.sigla = c.uf
     where e.empresa = p_empresa and e.filial = p_filial
$$;

-- Primeiro e último manifesto pendente da série, o maior número que um lote pode alcançar e o próximo lote
create function pkgnfe.nfe_intervalo_mdfe(p_empresa numeric, p_filial numeric, p_serie varchar)
returns table (nota_min integer, nota_max integer, nota_media integer, lote integer)
language sql as $$
    select min(manifesto), max(manifesto), min(manifesto) + 49,
           (select coalesce(max(lote_numero), 0) + 1 from coml_mdfe where empresa = p_empresa and filial = p_filial)
      from coml_mdfe
     where empresa = p_empresa and filial = p_filial and serie = p_serie and situacao = 0 and recibo is null
$$;

create function pkgnfe.mdfe_verifica_lote(p_empresa numeric, p_filial numeric, p_serie varchar)
returns table (lote_numero integer)
language sql as $$
    select distinct lote_numero
      from coml_mdfe
     where empresa = p_empresa and filial = p_filial and serie = p_serie and situacao = 0
       and recibo is not null and coalesce(mdfe_autorizada, 'N') = 'N'
     order by 1
$$;

create function pkgnfe.nfe_notas_intervalo_mdfe(p_empresa numeric, p_filial numeric, p_manifesto_inicial numeric,
    p_manifesto_final numeric, p_serie varchar, p_lote numeric)
returns table (manifesto integer, serie varchar, emissao text)
language sql as $$
    select manifesto, serie, to_char(data_emissao, 'DD/MM/YYYY')
      from coml_mdfe
     where empresa = p_empresa and filial = p_filial and serie = p_serie and situacao = 0 and recibo is null
       and manifesto between p_manifesto_inicial and p_manifesto_final
     order by manifesto
$$;

create function pkgnfe.mdfe_chave(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns table (cuf integer, ano text, mes text, cnpj varchar, modelo text, serie varchar, numero integer, tpemis text,
    codigoseguranca integer)
language sql as $$
    select u.codigo_ibge, to_char(m.data_emissao, 'YY'), to_char(m.data_emissao, 'MM'), e.cnpj, '58', m.serie, m.manifesto, '1',
           (m.manifesto * 9973 + 12345) % 100000000
      from coml_mdfe m
      join sist_empresa e on e.empresa = m.empresa and e.filial = m.filial
      join sist_cidade c on c.codigo = e.cidade
      join sist_estado u on u.sigla = c.uf
     where m.empresa = p_empresa and m.filial = p_filial and m.manifesto = p_manifesto and m.serie = p_serie
$$;

create function pkgnfe.mdfe_percurso(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns table (ufper varchar)
language sql as $$
    select uf from coml_mdfe_percurso
     where empresa = p_empresa and filial = p_filial and manifesto = p_manifesto and serie = p_serie
     order by ordem
$$;

-- Veículo de tração e reboque de cada manifesto, com o condutor
create view pkgnfe.mdfe_veiculo as
    select m.empresa, m.filial, m.manifesto, m.serie, coalesce(v.placa = m.reboque, false) reboque, o.nome xnome, o.cpf, v.placa, v.tara,
           v.capacidade_kg capkg_opc, v.capacidade_m3 capm3_opc, v.tipo_rodado tprod, v.tipo_carroceria tpcar, v.uf,
           '3.00'::text versaomodal, e.rntrc
      from coml_mdfe m
      join coml_veiculo v on v.placa in (m.veiculo, m.reboque)
      join sist_empresa e on e.empresa = m.empresa and e.filial = m.filial
      left join coml_motorista o on o.codigo = m.motorista;

create function pkgnfe.mdfe_modal(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns setof pkgnfe.mdfe_veiculo
language sql as $$
    select * from pkgnfe.mdfe_veiculo
     where empresa = p_empresa and filial = p_filial and manifesto = p_manifesto and serie = p_serie and not reboque
$$;

create function pkgnfe.mdfe_modal_reboque(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns setof pkgnfe.mdfe_veiculo
language sql as $$
    select * from pkgnfe.mdfe_veiculo
     where empresa = p_empresa and filial = p_filial and manifesto = p_manifesto and serie = p_serie and reboque
$$;

create function pkgnfe.mdfe_cte(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns table (cnpj varchar, ibge integer, descricao varchar, chave_cte varchar)
language sql as $$
    select d.cnpj_contratante, c.ibge, c.descricao, d.chave
      from coml_mdfe_documento d
      join sist_cidade c on c.codigo = d.cidade_descarrega
     where d.empresa = p_empresa and d.filial = p_filial and d.manifesto = p_manifesto and d.serie = p_serie
       and substr(d.chave, 21, 2) = '57'
     order by d.chave
$$;

create function pkgnfe.mdfe_notas_ibge(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns table (ibge integer, descricao varchar)
language sql as $$
    select distinct c.ibge, c.descricao
      from coml_mdfe_documento d
      join sist_cidade c on c.codigo = d.cidade_descarrega
     where d.empresa = p_empresa and d.filial = p_filial and d.manifesto = p_manifesto and d.serie = p_serie
       and substr(d.chave, 21, 2) = '55'
     order by c.ibge
$$;

create function pkgnfe.mdfe_notas(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar, p_ibge numeric)
returns table (chnfe varchar, ibge integer, descricao varchar)
language sql as $$
    select d.chave, c.ibge, c.descricao
      from coml_mdfe_documento d
      join sist_cidade c on c.codigo = d.cidade_descarrega
     where d.empresa = p_empresa and d.filial = p_filial and d.manifesto = p_manifesto and d.serie = p_serie
       and substr(d.chave, 21, 2) = '55' and c.ibge = p_ibge
     order by d.chave
$$;

create function pkgnfe.mdfe_averbacao(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns table (averbacao_seguro varchar)
language sql as $$
    select averbacao_seguro from coml_mdfe
     where empresa = p_empresa and filial = p_filial and manifesto = p_manifesto and serie = p_serie
       and averbacao_seguro is not null
$$;

create function pkgnfe.mdfe(p_empresa numeric, p_filial numeric, p_manifesto numeric, p_serie varchar)
returns table (cuf integer, tpamb integer, tpemit integer, mod text, serie varchar, nmdf integer, modal text, dhemi_300 text,
    tpemis text, procemi text, verproc varchar, ufini varchar, uffim varchar, cmuncarrega integer, xmuncarrega varchar,
    cnpj varchar, ie varchar, xnome varchar, xfant_opc varchar, xlgr varchar, nro varchar, xcpl_opc varchar, xbairro varchar,
    cmun integer, xmun varchar, cep_opc varchar, uf varchar, fone_opc text, email_opc varchar, vcarga numeric, cunid varchar,
    qcarga numeric, tipo_carga varchar, desc_prod_carga varchar, resp_seguro varchar, cnpjcpf_resp_seguro varchar,
    nome_seguradora varchar, cnpj_seguradora varchar, apolice_seguro varchar, averbacao_seguro varchar, obs_fiscal varchar,
    obs_contribuinte varchar)
language sql as $$
    select u.codigo_ibge, e.nfe_tipo_ambiente, m.tipo_emitente, '58', m.serie, m.manifesto, '1',
           to_char(m.data_emissao, 'YYYY-MM-DD"T"HH24:MI:SS') || '-03:00', '1', '0', coalesce(e.versao_mdfe, '1.0.0.0'),
           m.uf_carrega, m.uf_descarrega, cc.ibge, cc.descricao, e.cnpj, e.inscricao_estadual, e.razao_social, e.fantasia,
           e.endereco, e.numero, e.complemento, e.bairro, c.ibge, c.descricao, e.cep, c.uf, e.ddd_fone || e.fone, e.email,
           m.valor_carga, m.unidade_carga, m.peso_carga, m.tipo_carga, m.desc_prod_carga, m.resp_seguro, m.cnpjcpf_resp_seguro,
           m.nome_seguradora, m.cnpj_seguradora, m.apolice_seguro, m.averbacao_seguro, m.obs_fiscal, m.obs_contribuinte
      from coml_mdfe m
      join sist_empresa e on e.empresa = m.empresa and e.filial = m.filial
      join sist_cidade c on c.codigo = e.cidade
      join sist_estado u on u.sigla = c.uf
      join sist_cidade cc on cc.codigo = m.cidade_carrega
     where m.empresa = p_empresa and m.filial = p_filial and m.manifesto = p_manifesto and m.serie = p_serie
$$;
