#!/usr/bin/env bash
# Installs MariaDB from Debian's packages (if missing), starts it with lower_case_table_names=1, and
# makes the database user and the metrictrend schema that AIAgentServer's settings name.
set -euo pipefail
if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! command -v openssl >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssl >/dev/null
fi
printf '[mysqld]\nlower_case_table_names=1\nbind-address=127.0.0.1\n' > /etc/mysql/mariadb.conf.d/99-aiagent.cnf
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE USER IF NOT EXISTS 'aiagent'@'127.0.0.1' IDENTIFIED BY 'aiagent';
CREATE USER IF NOT EXISTS 'aiagent'@'localhost' IDENTIFIED BY 'aiagent';
GRANT ALL PRIVILEGES ON *.* TO 'aiagent'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'aiagent'@'localhost';
CREATE DATABASE IF NOT EXISTS metrictrend CHARACTER SET utf8mb4;
FLUSH PRIVILEGES;"
