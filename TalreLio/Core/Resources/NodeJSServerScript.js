// The node side of TypeScriptService: started as "node -e" in the folder that holds the
// typescript package, it listens on the loopback address, writes one ready line with that
// address to stdout, and answers each POSTed request with what the requested script returns.
// Mode 2 carries the script text and keeps it under CacheKeyName; Mode 0 names a kept script
// in Script. The script text is a function expression; Arguments are passed to it.
var http = require('http');
var scripts = {};

function run(request) {
    var script;
    if (request.Mode === 2) {
        script = new Function('require', 'return ' + request.Script)(require);
        scripts[request.CacheKeyName] = script;
    } else {
        script = scripts[request.Script];
    }
    return script.apply(null, request.Arguments || []);
}

var server = http.createServer(function (req, res) {
    var chunks = [];
    req.on('data', function (chunk) { chunks.push(chunk); });
    req.on('end', function () {
        var status = 200;
        var result;
        try {
            result = run(JSON.parse(Buffer.concat(chunks).toString()));
        } catch (e) {
            status = 500;
            result = String((e && e.stack) || e);
        }
        res.writeHead(status, { 'Content-Type': 'application/json' });
        res.end(result == null ? '' : String(result));
    });
});

server.listen(0, '127.0.0.1', function () {
    var address = server.address();
    // The service's output reader delivers a line that ends in a NUL character as one message.
    // TypeScriptService.GetUrl skips the five characters after the marker, turns the space before
    // "port = " into the port separator and stops at the closing bracket.
    console.log('[{E44ABC63-F3C8-4618-8B0B-67E16A6DDF80} host=' + address.address + ' port = ' + address.port + ']' + String.fromCharCode(0));
});

// The service owns this process: when it closes our input, stop.
process.stdin.on('end', function () { process.exit(0); });
process.stdin.resume();
