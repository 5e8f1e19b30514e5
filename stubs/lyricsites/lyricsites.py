#!/usr/bin/env python3
"""Stand-in for the five lyric web sites that GotLyrics' grabbers call, which no longer answer:
api.leoslyrics.com, webservices.lyrdb.com, www.lyricsplugin.com, www.wowlyrics.com and the LyricWiki
SOAP service at lyricwiki.org/server.php. It is an HTTP proxy on 127.0.0.1, reached through the
http_proxy setting, and answers each site's requests in the form its grabber parses. Any other host
or path gets 404.

The songs are looked up in a folder of plain-text files named "Artist - Title.txt", matched without
regard to case.

Usage: lyricsites.py PORT [LYRICS_FOLDER]
"""
import os
import sys
import xml.etree.ElementTree as ET
from html import escape
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, urlsplit

FOLDER = os.path.join(os.path.dirname(os.path.abspath(__file__)), "lyrics")


def songs():
    """(artist, title, id) of each song in the folder. The id is the file name less .txt in hex, so
    that it can go into a URL as it is."""
    for f in sorted(os.listdir(FOLDER)):
        if f.endswith(".txt") and " - " in f:
            artist, title = f[:-4].split(" - ", 1)
            yield artist, title, f[:-4].encode().hex()


def find(artist, title):
    """The song's id, or None."""
    for a, t, song_id in songs():
        if a.lower() == (artist or "").lower() and t.lower() == (title or "").lower():
            return song_id
    return None


def text(song_id):
    """The lyrics of the song with that id, lines joined by \\n, or None for an unknown id."""
    try:
        path = os.path.join(FOLDER, bytes.fromhex(song_id or "").decode() + ".txt")
    except ValueError:
        return None
    if not os.path.isfile(path):
        return None
    with open(path, encoding="utf-8") as f:
        return f.read().strip()


def leoslyrics(path, q, body):
    ok = '<response code="0">SUCCESS</response>'
    if path == "/api_search.php":
        song_id = find(q("artist"), q("songtitle"))
        result = '<result id="%s" hid="%s" exactMatch="true"></result>' % (song_id, song_id) if song_id else ""
        return "<leoslyrics>%s<searchResults>%s</searchResults></leoslyrics>" % (ok, result)
    if path == "/api_lyrics.php":
        lyrics = text(q("hid"))
        if lyrics is None:
            return '<leoslyrics><response code="1">NOT FOUND</response></leoslyrics>'
        lines = "&#xD;\r\n      ".join(escape(line, False) for line in lyrics.split("\n"))
        return "<leoslyrics>%s<lyric><text>%s</text></lyric></leoslyrics>" % (ok, lines)


def lyrdb(path, q, body):
    if path == "/lookup.php":
        artist, _, title = q("q").partition("|")
        song_id = find(artist, title)
        return "%s\\%s\\%s" % (song_id, title, artist) if song_id else ""
    if path == "/getlyr.php":
        lyrics = text(q("q"))
        return "error:unknown id" if lyrics is None else lyrics


def lyricsplugin(path, q, body):
    if path == "/wmplayer03/plugin/":
        lyrics = text(find(q("artist"), q("title"))) or ""
        return '<html><body><div id="lyrics">%s</div></body></html>' % "<br />\n".join(lyrics.split("\n"))


def wowlyrics(path, q, body):
    if path == "/search2.php":
        artists = sorted({a for a, t, song_id in songs() if q("search").lower() in a.lower()})
        links = ['<a href="artist.php?name=%s"><b>%s</b></a>' % (quote(a), a) for a in artists]
    elif path == "/artist.php":
        links = ['<a href="lyrics.php?id=%s"><b>%s</b></a>' % (song_id, t)
                 for a, t, song_id in songs() if a.lower() == q("name").lower()]
    elif path == "/lyrics.php":
        lyrics = text(q("id"))
        if lyrics is None:
            return None
        links = ["<!-- startprint -->\n%s\n<!-- stopprint -->" % "<br>".join(lyrics.split("\n"))]
    else:
        return None
    return "<html><body>\n%s\n</body></html>" % " ".join(links)


def lyricwiki(path, q, body):
    if path != "/server.php" or not body:
        return None
    call = ET.fromstring(body).find("{http://schemas.xmlsoap.org/soap/envelope/}Body")[0]
    name = call.tag.split("}")[-1]
    args = {arg.tag.split("}")[-1]: arg.text for arg in call}
    lyrics = text(find(args.get("artist"), args.get("song")))
    if name == "checkSongExists":
        result = "true" if lyrics is not None else "false"
    elif name == "getSong":
        result = "<lyrics>%s</lyrics>" % escape(lyrics or "Not found", False)
    else:
        return None
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            '<soap:Body><%sResponse xmlns="urn:LyricWiki"><%sResult>%s</%sResult></%sResponse></soap:Body></soap:Envelope>'
            % (name, name, result, name, name))


SITES = {
    "api.leoslyrics.com": (leoslyrics, "text/xml"),
    "webservices.lyrdb.com": (lyrdb, "text/plain"),
    "www.lyricsplugin.com": (lyricsplugin, "text/html"),
    "www.wowlyrics.com": (wowlyrics, "text/html"),
    "lyricwiki.org": (lyricwiki, "text/xml"),
}


class Proxy(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_GET(self):
        self.answer(None)

    def do_POST(self):
        self.answer(self.rfile.read(int(self.headers.get("Content-Length", 0))))

    def answer(self, body):
        url = urlsplit(self.path)
        query = parse_qs(url.query)
        q = lambda name: query.get(name, [""])[0]
        site, content_type = SITES.get((url.hostname or "").lower(), (None, None))
        page = site(url.path, q, body) if site else None
        data = (page if page is not None else "Not found").encode("utf-8")
        self.send_response(200 if page is not None else 404)
        self.send_header("Content-Type", (content_type or "text/plain") + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    if len(sys.argv) > 2:
        FOLDER = os.path.abspath(sys.argv[2])
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Proxy).serve_forever()
