#!/bin/sh
# Stand-in setup for the data-provider framework: starts MariaDB, loads the sample database unless it is
# there already (the explorer may have altered it), copies the sample ini files and connection store to
# $DATAEXPLORE_HOME (default ~/.dataexplore; files already there are kept) and registers their paths in
# the Mono registry of the current user.
set -e
here=$(cd "$(dirname "$0")" && pwd)
data=${DATAEXPLORE_HOME:-$HOME/.dataexplore}
if ! mysqladmin -u root status >/dev/null 2>&1; then
	service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
	for i in $(seq 30); do mysqladmin -u root status >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -u root -e "USE sampledb" 2>/dev/null || mysql -u root < "$here/sample/sample.sql"
mkdir -p "$data"
for f in dbxdrivers.ini dbxconnections.ini bdpconnections.xml; do
	[ -f "$data/$f" ] || cp "$here/sample/$f" "$data/$f"
done
registry=$HOME/.mono/registry/CurrentUser/software/elrevia/bds/5.0
mkdir -p "$registry/dbexpress" "$registry/bdp"
printf '<values>\n<value name="Driver Registry File"\ntype="string">%s</value>\n<value name="Connection Registry File"\ntype="string">%s</value>\n</values>\n' \
	"$data/dbxdrivers.ini" "$data/dbxconnections.ini" > "$registry/dbexpress/values.xml"
printf '<values>\n<value name="Connection File"\ntype="string">%s</value>\n</values>\n' "$data/bdpconnections.xml" > "$registry/bdp/values.xml"
