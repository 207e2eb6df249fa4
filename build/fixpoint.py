#!/usr/bin/env python3
"""Iteratively exclude files that fail to compile from a project.
usage: fixpoint.py project.csproj excluded.props [--reset] [--noref]
--reset: forget the AUTO list first (retry every file); --noref: do not build referenced projects"""
import re,subprocess,sys,os,collections
proj=os.path.abspath(sys.argv[1]); props=os.path.abspath(sys.argv[2]); maxit=60
pdir=os.path.dirname(proj)
err=re.compile(r'^(/[^(]*)\((\d+),(\d+)\): error (CS\d+): (.*?) \[(.*)\]$')
def save(ex):
    out=['<Project>','  <!-- Files not yet in the build: each failed to compile (first error given). The list shrinks as parts come in. -->','  <ItemGroup Label="Not yet in the build (AUTO)">']
    last=None
    for f,r in sorted(ex.items()):
        part=f.replace('..\\','')[:3]
        if part!=last:
            out.append('    <!-- part %s -->'%part); last=part
        r=r.replace('--','-').replace('<','(').replace('>',')').replace('&','and')
        out.append('    <Compile Remove="%s" /> <!-- AUTO %s -->'%(f,r[:110]))
    out+=['  </ItemGroup>','</Project>','']
    txt='\n'.join(out)
    open(props,'w').write(txt)
ex=collections.OrderedDict()
for l in (open(props) if os.path.exists(props) else []):
    m=re.search(r'<Compile Remove="([^"]+)" /> <!-- AUTO (.*) -->',l)
    if m: ex[m.group(1)]=m.group(2)
if '--reset' in sys.argv: ex.clear(); save(ex)
for it in range(maxit):
    r=subprocess.run(['dotnet','build',proj,'-v:q','-nologo','-clp:NoSummary','-p:BuildProjectReferences=false' if '--noref' in sys.argv else '-p:X=1'],stdout=subprocess.PIPE,stderr=subprocess.STDOUT,text=True)
    files=collections.OrderedDict(); other=[]
    for l in r.stdout.splitlines():
        m=err.match(l.strip())
        if m:
            if os.path.abspath(m.group(6))!=proj: other.append(l); continue
            f=os.path.relpath(m.group(1),pdir).replace('/','\\')
            if f not in files: files[f]='%s %s'%(m.group(4),m.group(5))
        elif ': error' in l: other.append(l)
    print('iter',it,'rc',r.returncode,'new bad files',len(files),'other',len(set(other)),flush=True)
    if other and not files:
        print('\n'.join(sorted(set(other))[:20])); break
    if not files: break
    for f,m in files.items():
        if f.startswith('..\\stubs') : print('STUB ERROR',f,m); continue
        ex[f]=m
    save(ex)
print('excluded',len(ex))
