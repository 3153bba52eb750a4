#!/usr/bin/env bash
# Installs the DAL's MariaDB settings, starts the server on 127.0.0.1, loads the schema and creates the
# user the connection string in the config files names (backend/backend).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
cp "$here/backend.cnf" /etc/mysql/mariadb.conf.d/99-backend.cnf
service mariadb restart >/dev/null
mysql < "$here/schema.sql"
mysql -e "CREATE USER IF NOT EXISTS 'backend'@'localhost' IDENTIFIED BY 'backend';
          CREATE USER IF NOT EXISTS 'backend'@'127.0.0.1' IDENTIFIED BY 'backend';
          GRANT ALL ON mixerdatacollection.* TO 'backend'@'localhost';
          GRANT ALL ON mixerdatacollection.* TO 'backend'@'127.0.0.1';"
