#!/usr/bin/env bash
# Starts the servers the tests use, all on 127.0.0.1: MariaDB (database dbo, also as the ODBC data
# source WinWa), vsftpd on port 2121 and sshd (SFTP) on port 2222, both for the local user ftptest.
# Run as root.
set -u
cd "$(dirname "$0")/.."
laufzeit=/tmp/elvonex-server
mkdir -p "$laufzeit"

service mariadb start || exit 1
mysql -uroot < src/Datenbank/schema.sql || exit 1
mysql -uroot -e "CREATE USER IF NOT EXISTS 'elvonex'@'localhost' IDENTIFIED BY 'elvonex';
  CREATE USER IF NOT EXISTS 'elvonex'@'127.0.0.1' IDENTIFIED BY 'elvonex';
  GRANT ALL ON dbo.* TO 'elvonex'@'localhost'; GRANT ALL ON dbo.* TO 'elvonex'@'127.0.0.1';" || exit 1

# The ODBC data source WinWa of DbZugriffOdbc (Debian's unixodbc and odbc-mariadb).
cat > /etc/odbc.ini <<KONF
[WinWa]
Driver=MariaDB Unicode
Server=127.0.0.1
Port=3306
Database=dbo
KONF

id ftptest >/dev/null 2>&1 || useradd -m -s /bin/bash ftptest || exit 1
echo 'ftptest:ftptest' | chpasswd || exit 1
grep -qx /bin/bash /etc/shells || echo /bin/bash >> /etc/shells
# ein: files to download, aus and bilder: upload targets (FtpTests).
mkdir -p /home/ftptest/ein /home/ftptest/aus /home/ftptest/bilder && chown ftptest: /home/ftptest/ein /home/ftptest/aus /home/ftptest/bilder

cat > "$laufzeit/vsftpd.conf" <<KONF
listen=YES
listen_ipv6=NO
listen_address=127.0.0.1
listen_port=2121
background=NO
anonymous_enable=NO
local_enable=YES
write_enable=YES
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
pasv_enable=YES
pasv_address=127.0.0.1
pasv_min_port=30000
pasv_max_port=30100
port_enable=YES
connect_from_port_20=NO
ssl_enable=NO
seccomp_sandbox=NO
KONF
if ! pgrep -f "vsftpd $laufzeit/vsftpd.conf" >/dev/null; then
  mkdir -p /var/run/vsftpd/empty
  setsid nohup /usr/sbin/vsftpd "$laufzeit/vsftpd.conf" > "$laufzeit/vsftpd.log" 2>&1 < /dev/null &
fi

cat > "$laufzeit/sshd_config" <<KONF
Port 2222
ListenAddress 127.0.0.1
HostKey /etc/ssh/ssh_host_ed25519_key
HostKey /etc/ssh/ssh_host_ecdsa_key
HostKey /etc/ssh/ssh_host_rsa_key
PasswordAuthentication yes
UsePAM yes
PidFile $laufzeit/sshd.pid
Subsystem sftp internal-sftp
KONF
if ! pgrep -f "sshd -D -f $laufzeit/sshd_config" >/dev/null; then
  mkdir -p /run/sshd
  [ -f /etc/ssh/ssh_host_ed25519_key ] || ssh-keygen -A
  setsid nohup /usr/sbin/sshd -D -f "$laufzeit/sshd_config" -E "$laufzeit/sshd.log" < /dev/null > /dev/null 2>&1 &
fi
sleep 1
