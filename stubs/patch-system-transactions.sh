#!/bin/bash
# Mends a client-side bug of Mono 6.8 that breaks TransactionScope with SqlClient, whatever the
# server: when the connection is closed before the scope ends, a commit goes through on the server
# but the client throws TransactionAbortedException, and a rollback throws ObjectDisposedException.
# Cause: Mono's Transaction.Dispose() calls Rollback() whenever the status is still Active, also on
# the clones that SqlClient disposes in the middle of a commit; and Transaction.TransactionInformation
# throws after Complete() (EnsureIncompleteCurrentScope).
# Fix: rebuild Mono's own System.Transactions.dll (monodis -> two-method IL text patch -> ilasm) so
# that Dispose rolls back only a CommittableTransaction whose Status is Active (the .NET Framework
# behaviour) and get_TransactionInformation no longer checks the scope. Nothing is downloaded, and
# neither the app nor the system GAC changes: the copy goes to a private GAC under <prefix>, used by
# running mono with MONO_GAC_PREFIX=<prefix>. Mono does not verify strong-name signatures, so the
# copy (which keeps the ECMA public key) loads in place of the system one.
# usage: stubs/patch-system-transactions.sh <prefix>     then: MONO_GAC_PREFIX=<prefix> mono ...
set -euo pipefail
prefix=${1:?usage: $0 <prefix>}
src=/usr/lib/mono/4.5/System.Transactions.dll
dest="$prefix/lib/mono/gac/System.Transactions/4.0.0.0__b77a5c561934e089"
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
monodis "$src" > "$work/st.il"
python3 - "$work/st.il" <<'PY'
import re, sys
path = sys.argv[1]
il = open(path).read()
# monodis writes .permissionset lines in a form ilasm cannot read back; they only carry link demands.
il = re.sub(r'^\s*\.permissionset .*\n', '', il, flags=re.M)
T = 'System.Transactions.'
def body(method, new):
    global il
    end = il.find('} // end of method Transaction::' + method + '\n')
    start = il.rfind('cil managed', 0, end)
    if end < 0 or start < 0: sys.exit('patch: method Transaction::%s not found' % method)
    start = il.index('{', start) + 1
    il = il[:start] + new + il[end:]
body('Dispose', '''
	.maxstack 8
	ldarg.0
	isinst %(T)sCommittableTransaction
	brfalse DONE
	ldarg.0
	ldfld class %(T)sTransactionInformation %(T)sTransaction::info
	callvirt instance valuetype %(T)sTransactionStatus class %(T)sTransactionInformation::get_Status()
	brtrue DONE
	ldarg.0
	call instance void class %(T)sTransaction::Rollback()
DONE:	ret
    ''' % {'T': T})
body('get_TransactionInformation', '''
	.maxstack 8
	ldarg.0
	ldfld class %(T)sTransactionInformation %(T)sTransaction::info
	ret
    ''' % {'T': T})
open(path, 'w').write(il)
PY
ilasm /dll /quiet /output:"$work/System.Transactions.dll" "$work/st.il" >/dev/null
mkdir -p "$dest"
cp "$work/System.Transactions.dll" "$dest/System.Transactions.dll"
echo "patched System.Transactions.dll installed in $dest"
