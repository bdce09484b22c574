#!/usr/bin/env python3
"""Build a part project; put files that fail to compile between the excluded markers; repeat until it builds.
usage: prune.py PROJECT.csproj [--reset]   (--reset: start from an empty exclusion list)
Writes reasons to PROJECT.excluded.tsv (file<TAB>first error) next to the project (not committed)."""
import re, subprocess, sys, os, collections
proj = os.path.abspath(sys.argv[1]); pdir = os.path.dirname(proj)
reset = '--reset' in sys.argv
def read():
    s = open(proj).read()
    m = re.search(r'(    <!-- excluded:begin -->\n)(.*?)(    <!-- excluded:end -->)', s, re.S)
    return s, m, re.findall(r'<Compile Remove="([^"]+)" />', m.group(2))
def write(files):
    s, m, _ = read()
    body = ''.join(f'    <Compile Remove="{f}" />\n' for f in sorted(set(files)))
    s = s[:m.start(2)] + body + s[m.end(2):]
    open(proj, 'w').write(s)
reasons = {}
rfile = proj[:-7] + '.excluded.tsv'
if os.path.exists(rfile) and not reset:
    for line in open(rfile):
        if '\t' in line: k, v = line.rstrip('\n').split('\t', 1); reasons[k] = v
_, _, excl = read()
if reset: excl = []; reasons = {}; write(excl)
for it in range(60):
    r = subprocess.run(['dotnet', 'build', proj, '-nologo', '-v', 'q', '-clp:NoSummary', '-p:BuildProjectReferences=' + ('true' if it == 0 else 'false')], capture_output=True, text=True)
    errs = collections.OrderedDict()
    for line in r.stdout.splitlines():
        m = re.match(r'^(.*?\.cs)\((\d+),\d+\): error (CS\d+): (.*?) \[(.*)\]$', line.strip())
        if not m: continue
        if os.path.abspath(m.group(5)) != proj: continue
        f = os.path.relpath(os.path.abspath(m.group(1)), pdir)
        errs.setdefault(f, f'{m.group(3)}: {m.group(4)}')
    if not errs:
        if r.returncode != 0:
            print(r.stdout[-3000:]); sys.exit(1)
        break
    for f, e in errs.items(): reasons[f] = e
    excl = sorted(set(excl) | set(errs))
    write(excl)
    print(f'iteration {it}: {len(errs)} failing, {len(excl)} out', flush=True)
with open(rfile, 'w') as o:
    for f in sorted(excl): o.write(f'{f}\t{reasons.get(f, "")}\n')
print(f'builds with {len(excl)} files out')
