#!/usr/bin/env bash
# ドメインの Kerberos の代替 (スタブ): 統合Windows認証のために、Debian の MIT Kerberos (krb5-kdc, krb5-admin-server,
# krb5-user) でローカルのレルムを指定のフォルダに作り、KDC を 127.0.0.1 で起動してユーザーのチケットを取ります。/etc は変えません。
# 使い方: bash stubs/Kerberos/realm.sh FOLDER KDC_PORT SQL_PORT [USER PASSWORD]
# 代替 SQL Server とウィザードを起動するときの環境変数を1行ずつ表示します。KDC を止める: kill $(cat FOLDER/krb5kdc.pid)
set -euo pipefail
mkdir -p "$1"
dir=$(cd "$1" && pwd) kdc_port=$2 sql_port=$3 user=${4:-wizard} password=${5:-Wiz@rd-pass} realm=WIZARD.TEST
export KRB5_CONFIG=$dir/krb5.conf KRB5_KDC_PROFILE=$dir/kdc.conf KRB5CCNAME=FILE:$dir/cc
cat > "$KRB5_CONFIG" <<CONF
[libdefaults]
    default_realm = $realm
    dns_lookup_kdc = false
    rdns = false
[realms]
    $realm = {
        kdc = 127.0.0.1:$kdc_port
    }
CONF
cat > "$KRB5_KDC_PROFILE" <<CONF
[kdcdefaults]
    kdc_listen = 127.0.0.1:$kdc_port
    kdc_tcp_listen = 127.0.0.1:$kdc_port
[realms]
    $realm = {
        database_name = $dir/principal
        key_stash_file = $dir/stash
        acl_file = $dir/kadm5.acl
    }
[logging]
    kdc = FILE:$dir/krb5kdc.log
CONF
kdb5_util create -s -r $realm -P "$(head -c 18 /dev/urandom | base64)" > /dev/null
kadmin.local -q "addprinc -clearpolicy -pw $password $user" > /dev/null
# SQL Server の既定のインスタンスと同じく、ポート付きとポート無しの両方のサービスプリンシパル名を登録します。
for spn in MSSQLSvc/localhost:$sql_port MSSQLSvc/localhost; do
    kadmin.local -q "addprinc -clearpolicy -randkey $spn" > /dev/null
    kadmin.local -q "ktadd -k $dir/sql.keytab $spn" > /dev/null
done
krb5kdc -P "$dir/krb5kdc.pid"
echo "$password" | kinit "$user" > /dev/null
echo "KRB5_CONFIG=$KRB5_CONFIG"
echo "KRB5_KTNAME=FILE:$dir/sql.keytab"
echo "KRB5CCNAME=$KRB5CCNAME"
