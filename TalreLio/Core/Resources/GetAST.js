(function (content) {
    // Called through NodeJSServerScript.js with a file's text; returns the syntax tree of that
    // TypeScript text as JSON in the shape of TalreLio.Parser.TypeScript.TSObjectModel. Called
    // with "SyntaxKind", returns the SyntaxKind table as a JSON object of name to number text.
    var ts;
    try {
        ts = require('typescript');
    } catch (e) {
        // The service may run us in the typescript lib folder itself.
        ts = require(require('path').join(process.cwd(), 'typescript.js'));
    }

    if (content === 'SyntaxKind') {
        var kinds = {};
        for (var name in ts.SyntaxKind) {
            if (isNaN(Number(name))) {
                kinds[name] = String(ts.SyntaxKind[name]);
            }
        }
        return JSON.stringify(kinds);
    }

    var source = ts.createSourceFile('file.ts', content, ts.ScriptTarget.Latest, true);
    var nodes = ['name', 'body', 'declarationList', 'expression', 'type', 'typeName', 'elementType', 'tagName'];
    var lists = ['statements', 'declarations', 'jsDoc', 'members', 'parameters', 'typeArguments', 'types', 'heritageClauses', 'tags'];

    function list(items) {
        return items ? Array.prototype.map.call(items, convert) : undefined;
    }

    function convert(node) {
        var result = { kind: node.kind, pos: node.pos, end: node.end };
        if (ts.isIdentifier(node) || ts.isPrivateIdentifier(node)) {
            result.escapedText = ts.idText(node);
        } else if (typeof node.text === 'string' && !ts.isSourceFile(node)) {
            result.text = node.text;
        } else if (ts.isQualifiedName(node) || ts.isPropertyAccessExpression(node)) {
            result.text = node.getText(source);
        }
        if (node.comment !== undefined) {
            result.comment = typeof node.comment === 'string' ? node.comment : ts.getTextOfJSDocComment(node.comment);
        }
        nodes.forEach(function (key) {
            if (node[key] && typeof node[key] === 'object') {
                result[key] = convert(node[key]);
            }
        });
        lists.forEach(function (key) {
            if (node[key] && typeof node[key] === 'object') {
                result[key] = list(node[key]);
            }
        });
        result.typeparameters = list(node.typeParameters);
        if (node.modifiers) {
            result.modifiers = list(node.modifiers.filter(function (m) { return !ts.isDecorator(m); }));
            result.decorators = list(node.modifiers.filter(ts.isDecorator));
        }
        return result;
    }

    return JSON.stringify(convert(source));
})
