#!/usr/bin/env python3
"""Prints the README's "Left out of the build" list from each part's <Compile Remove> entries and
the reasons that .ci/prune.py recorded (PROJECT.excluded.tsv). Whole folders that are out are
listed once, with their most common reason."""
import collections, glob, os, re
root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
def reason(msg):
    m = re.search(r"type or namespace name '([^']+)' could not be found", msg)
    if m: return f"uses `{m.group(1)}`, which no file in the build declares yet"
    m = re.search(r"name '([^']+)' does not exist in the namespace '([^']+)'", msg)
    if m: return f"uses `{m.group(2)}.{m.group(1)}`, which no file in the build declares yet"
    m = re.search(r"'([^']+)' does not contain a definition for '([^']+)'", msg)
    if m: return f"uses `{m.group(1)}.{m.group(2)}`, which is not there yet"
    return msg.split(': ', 1)[-1].rstrip('.') if msg else "does not compile yet"
out = []
for proj in sorted(glob.glob(os.path.join(root, 'PelriNo*', '*.csproj'))):
    pdir = os.path.dirname(proj)
    excl = set(re.findall(r'<Compile Remove="([^"]+)" />', open(proj).read()))
    if not excl: continue
    why = {}
    tsv = proj[:-7] + '.excluded.tsv'
    if os.path.exists(tsv):
        for line in open(tsv):
            if '\t' in line: k, v = line.rstrip('\n').split('\t', 1); why[k] = reason(v)
    allfiles = {os.path.relpath(f, pdir) for f in glob.glob(os.path.join(pdir, 'src', '**', '*.cs'), recursive=True)}
    # largest folders whose files are all out
    folders = collections.defaultdict(set)
    for f in allfiles:
        d = os.path.dirname(f)
        while d:
            folders[d].add(f); d = os.path.dirname(d)
    done, lines = set(), []
    for d in sorted(folders, key=lambda d: (d.count('/'), d)):
        fs = folders[d]
        if fs <= excl and not fs & done and len(fs) > 1:
            top = collections.Counter(why.get(f, 'does not compile yet') for f in fs).most_common(1)[0][0]
            lines.append(f"- `{d}/` (all {len(fs)} files): for example {top}")
            done |= fs
    for f in sorted(excl - done):
        lines.append(f"- `{f}`: {why.get(f, 'does not compile yet')}")
    out.append(f"\n### {os.path.basename(pdir)} ({len(excl)} of {len(allfiles)} files out)\n")
    out.extend(sorted(lines))
print('\n'.join(out))
