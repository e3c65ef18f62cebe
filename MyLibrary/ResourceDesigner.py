#!/usr/bin/env python3
"""Turns the R.java that aapt writes into the app's C# Resource class (a part of the build, see Resources.targets).

Usage: ResourceDesigner.py R.java RESOURCES_FOLDER NAMESPACE OUTPUT.cs

aapt only takes lower-case file names, so layout and drawable names get back the casing of their files in
RESOURCES_FOLDER; ids, strings, colours and dimensions keep the names written in the XML.
"""
import os
import re
import sys

r_java, res_folder, namespace, output = sys.argv[1:5]
kinds = {'layout': 'Layout', 'id': 'Id', 'string': 'String', 'color': 'Color', 'drawable': 'Drawable', 'dimen': 'Dimension'}

original = {}
for folder in ('layout', 'drawable'):
    path = os.path.join(res_folder, folder)
    for file in sorted(os.listdir(path)) if os.path.isdir(path) else []:
        name = file.split('.')[0]
        if original.setdefault((folder, name.lower()), name) != name:
            sys.exit('ResourceDesigner: %s/%s and %s differ only in case' % (folder, file, original[(folder, name.lower())]))

classes, kind = {}, None
for line in open(r_java, encoding='utf-8'):
    match = re.match(r'\s*public static final class (\w+) \{', line)
    if match:
        kind = match.group(1)
        continue
    match = re.match(r'\s*public static final int (\w+)=(0x[0-9a-f]+);', line)
    if match and kind in kinds:
        name = original.get((kind, match.group(1)), match.group(1))
        classes.setdefault(kinds[kind], []).append('\t\t\tpublic const int %s = %s;' % (name, match.group(2)))

text = ['// Generated during the build by ResourceDesigner.py from the R.java that aapt makes of Resources/. Do not edit.',
        '[assembly: global::Android.Runtime.ResourceDesignerAttribute("%s.Resource", IsApplication = true)]' % namespace,
        '', 'namespace %s' % namespace, '{', '\tpublic partial class Resource', '\t{']
for name in sorted(classes):
    text += ['\t\tpublic partial class %s' % name, '\t\t{'] + classes[name] + ['\t\t}']
text += ['\t}', '}', '']
with open(output, 'w', encoding='utf-8') as file:
    file.write('\n'.join(text))
