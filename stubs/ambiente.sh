# Stand-in environment, for a try of the program or a test run (source it: . stubs/ambiente.sh):
# starts PostgreSQL 15 with orafce (the stand-in for the Oracle server), loads db/schema.sql and the sample company
# (stubs/dados_exemplo.sql), starts a display (Xvfb :99), puts two test e-CNPJ certificates in Mono's store and exports
# the settings that point the program at them.
export LANG=C PGOPTIONS="-c client_min_messages=warning"
raiz=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
export BELVEBEX_BANCO=${BELVEBEX_BANCO:-localhost:5432/belvebex} BELVEBEX_USUARIO=${BELVEBEX_USUARIO:-belvebex}
export BELVEBEX_SENHA=${BELVEBEX_SENHA:-belvebex}
export SEFAZ_HOMOLOGACAO_PASTA=${SEFAZ_HOMOLOGACAO_PASTA:-${TMPDIR:-/tmp}/sefaz-homologacao}
export DISPLAY=${DISPLAY:-:99}

como_postgres() { su postgres -c "$*"; }
pg_conftool -s 15 main set max_connections 500
pg_lsclusters -h | grep -q online || pg_ctlcluster 15 main start
como_postgres "psql -tAc \"select 1 from pg_roles where rolname = '$BELVEBEX_USUARIO'\"" | grep -q 1 ||
    como_postgres "psql -qc \"create role $BELVEBEX_USUARIO login password '$BELVEBEX_SENHA'\""
banco=${BELVEBEX_BANCO##*/}
como_postgres "psql -tAc \"select 1 from pg_database where datname = '$banco'\"" | grep -q 1 || {
    como_postgres "createdb -O $BELVEBEX_USUARIO $banco"
    como_postgres "psql -qd $banco -c 'create extension orafce' \
        -c \"alter database $banco set search_path = \\\"\\\$user\\\", public, oracle\" -c \"alter database $banco set datestyle = 'ISO, DMY'\""
}
rm -rf "$SEFAZ_HOMOLOGACAO_PASTA" "${BELVEBEX_PASTA_XML:-$raiz/xml}"   # a fresh start: the database is loaded anew below
servidor=${BELVEBEX_BANCO%%/*}
PGPASSWORD=$BELVEBEX_SENHA psql -q -h "${servidor%%:*}" -p "${servidor##*:}" -U "$BELVEBEX_USUARIO" -d "$banco" \
    -v ON_ERROR_STOP=1 -f "$raiz/db/schema.sql" -f "$raiz/stubs/dados_exemplo.sql" \
    -c "update sist_empresa set pasta_xml_nfe = '${BELVEBEX_PASTA_XML:-$raiz/xml}'"

pgrep -x Xvfb >/dev/null || { Xvfb "$DISPLAY" -screen 0 1280x1024x24 >/dev/null 2>&1 & sleep 2; }

# e-CNPJ de teste (CN = "RAZÃO SOCIAL:CNPJ"), autoassinados, no formato PKCS#12 que o Mono lê
certificado() {
    certmgr -list -c My 2>/dev/null | grep -q "$1" && return
    local pasta; pasta=$(mktemp -d)
    openssl req -x509 -newkey rsa:2048 -nodes -days 730 -subj "/C=BR/O=ICP-Brasil/CN=$1" \
        -keyout "$pasta/chave.pem" -out "$pasta/cert.pem" 2>/dev/null
    openssl x509 -in "$pasta/cert.pem" -outform DER -out "$pasta/cert.cer"
    openssl pkcs12 -export -inkey "$pasta/chave.pem" -in "$pasta/cert.pem" -out "$pasta/cert.pfx" -passout pass:teste \
        -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
    certmgr -add -c My "$pasta/cert.cer" >/dev/null
    certmgr -importKey -c -p teste My "$pasta/cert.pfx" >/dev/null
    rm -rf "$pasta"
}
certificado "TRANSPORTES EXEMPLO LTDA:12345678000195"
certificado "OUTRA TRANSPORTADORA LTDA:98765432000198"
export MONO_IOMAP=all LANG=pt_BR.UTF-8
