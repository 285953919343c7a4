#!/bin/sh
# Makes the certificate of the SMTP stand-in (CN and IP 127.0.0.1) as /etc/evbevio-smtp/smtp.pfx
# (no password) and has Mono trust it (the machine Trust store that Mono's TLS reads), so the
# service's SSL check passes.
set -e
dir=/etc/evbevio-smtp
[ -f $dir/smtp.pfx ] && exit 0
mkdir -p $dir
openssl req -x509 -newkey rsa:2048 -nodes -keyout $dir/smtp.key -out $dir/smtp.crt -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1 -days 3650
openssl pkcs12 -export -in $dir/smtp.crt -inkey $dir/smtp.key -out $dir/smtp.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
mkdir -p /usr/share/.mono/new-certs/Trust
cp $dir/smtp.crt /usr/share/.mono/new-certs/Trust/$(openssl x509 -noout -subject_hash -in $dir/smtp.crt).0
