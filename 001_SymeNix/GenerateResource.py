#!/usr/bin/env python3
"""Builds the Android head's Resource class the way the Android build does: Debian's aapt compiles
Resources/ against the platform's framework resources and writes R.java, whose ids become the C#
class SymeNix.Droid.Resource. aapt takes lower-case file names only, so the names are lowered for
it and the original case is given back in C#.
Usage: GenerateResource.py PROJECT_DIR WORK_DIR OUTPUT_CS"""
import os, re, shutil, subprocess, sys

project, work, output = sys.argv[1:4]
res = os.path.join(work, 'res')
shutil.rmtree(work, ignore_errors=True)
original = {}
for folder in os.listdir(os.path.join(project, 'Resources')):
    os.makedirs(os.path.join(res, folder))
    for name in os.listdir(os.path.join(project, 'Resources', folder)):
        stem = os.path.splitext(name)[0]
        original[(folder.split('-')[0], stem.lower())] = stem
        shutil.copy(os.path.join(project, 'Resources', folder, name), os.path.join(res, folder, name.lower()))
gen = os.path.join(work, 'gen')
os.makedirs(gen)
subprocess.run(['aapt', 'package', '-f', '-m', '-J', gen, '-M', os.path.join(project, 'Properties', 'AndroidManifest.xml'),
                '-S', res, '-I', '/usr/share/android-framework-res/framework-res.apk', '--custom-package', 'SymeNix.Droid'], check=True)
java = open(os.path.join(gen, 'SymeNix', 'Droid', 'R.java')).read()
classes = {'attr': 'Attribute', 'id': 'Id'}
lines = ['// Generated at build time from Resources/ by aapt (GenerateResource.py).', 'namespace SymeNix.Droid', '{',
         '    public partial class Resource', '    {']
for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\}', java, re.S):
    lines += ['        public partial class ' + classes.get(kind, kind.capitalize()), '        {']
    for name, value in re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body):
        lines.append(f'            public const int {original.get((kind, name), name)} = {value};')
    lines += ['        }']
lines += ['    }', '}']
open(output, 'w').write('\n'.join(lines) + '\n')
