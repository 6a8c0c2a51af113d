// Stand-in for the game's web server, which is not part of this project: it listens on
// localhost:7071, answers POST /api/PostGameLaunched with 200, and appends each call's query
// (store, macAddress, ga) as a line of JSON to the file named by its argument.
const http = require('http');
const fs = require('fs');
const log = process.argv[2] || 'launches.log';

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://localhost');
  req.resume();
  if (req.method === 'POST' && url.pathname === '/api/PostGameLaunched') {
    fs.appendFileSync(log, JSON.stringify(Object.fromEntries(url.searchParams)) + '\n');
    res.end('OK');
  } else {
    res.statusCode = 404;
    res.end();
  }
});
server.listen(7071, 'localhost');
