#!/usr/bin/env bash
# Makes the SMTP stand-in's self-signed certificate in folder $1 and a CA bundle (the system's CAs
# plus that certificate) that SSL_CERT_FILE can name, so EmailService's STARTTLS trusts it.
set -euo pipefail
dir=$1
mkdir -p "$dir"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=localhost" \
  -keyout "$dir/smtp-key.pem" -out "$dir/smtp-cert.pem" \
  -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
  -addext "keyUsage=digitalSignature,keyEncipherment,keyCertSign" \
  -addext "extendedKeyUsage=serverAuth" 2>/dev/null
cat /etc/ssl/certs/ca-certificates.crt "$dir/smtp-cert.pem" > "$dir/ca-bundle.pem" 2>/dev/null || cp "$dir/smtp-cert.pem" "$dir/ca-bundle.pem"
