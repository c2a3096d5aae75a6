#!/usr/bin/env python3
"""Stand-in for Active Directory: bind-name relay in front of slapd.

Listens on 127.0.0.1:10388 and forwards LDAP to slapd on 127.0.0.1:10389,
message by message, both ways, per connection. Only simple BindRequests change:
  - a name without '=' (an AD logon name such as "taro") is replaced by the DN of
    the user with that sAMAccountName; unknown names get invalidCredentials (49);
  - an empty password gets invalidCredentials, with or without a name: Mono sends
    DirectoryEntry(path, "taro", "") as an anonymous bind (empty name), which
    would then read the directory; against AD that session cannot search.
Everything else passes through byte for byte. Python 3 standard library only.
"""
import asyncio, base64, os, sys

LISTEN, SLAPD, BASE = ('127.0.0.1', 10388), ('127.0.0.1', 10389), 'dc=example,dc=com'
AD_49 = b'80090308: LdapErr: DSID-0C09042F, comment: AcceptSecurityContext error, data 52e, v4563'


def tlv(b, i):
    """(tag, value start, value end) of the BER TLV starting at b[i]."""
    tag, n, i = b[i], b[i + 1], i + 2
    if n & 0x80:
        k = n & 0x7F
        n, i = int.from_bytes(b[i:i + k], 'big'), i + k
    return tag, i, i + n


def enc(tag, value):
    n = len(value)
    if n < 0x80:
        return bytes([tag, n]) + value
    ln = n.to_bytes((n.bit_length() + 7) // 8, 'big')
    return bytes([tag, 0x80 | len(ln)]) + ln + value


async def read_msg(r):
    """One whole LDAPMessage as raw bytes, or None at end of stream."""
    try:
        head = await r.readexactly(2)
        n = head[1]
        if n & 0x80:
            ext = await r.readexactly(n & 0x7F)
            head, n = head + ext, int.from_bytes(ext, 'big')
        return head + await r.readexactly(n)
    except (asyncio.IncompleteReadError, ConnectionError):
        return None


def parse_bind(m):
    """Parts of a simple BindRequest: (messageID, version, name, password, auth, controls)."""
    try:
        _, s, e = tlv(m, 0)
        _, _, i = tlv(m, s)                    # messageID INTEGER
        tag, bs, be = tlv(m, i)
        if tag != 0x60:                        # [APPLICATION 0] BindRequest
            return None
        _, _, v = tlv(m, bs)                   # version INTEGER
        _, ns, ne = tlv(m, v)                  # name OCTET STRING
        tag, ps, pe = tlv(m, ne)
        if tag != 0x80:                        # [0] simple (SASL passes through)
            return None
        return m[s:i], m[bs:v], m[ns:ne], m[ps:pe], m[ne:be], m[be:e]
    except IndexError:
        return None


async def lookup(name):
    """DN of the user whose sAMAccountName is name (case-insensitive), or None."""
    esc = ''.join('\\%02x' % ord(c) if c in '\\*()\0' else c for c in name)
    p = await asyncio.create_subprocess_exec(
        'ldapsearch', '-x', '-LLL', '-o', 'ldif-wrap=no', '-H', 'ldap://%s:%d' % SLAPD,
        '-b', BASE, '(&(objectClass=user)(sAMAccountName=%s))' % esc, '1.1',
        stdout=asyncio.subprocess.PIPE, stderr=asyncio.subprocess.DEVNULL,
        env=dict(os.environ, LDAPNOINIT='1'))
    out, _ = await p.communicate()
    dns = [base64.b64decode(l[4:]) if l.startswith(b'dn:: ') else l[4:]
           for l in out.splitlines() if l.startswith(b'dn:')]
    return dns[0] if p.returncode == 0 and len(dns) == 1 else None


async def fix_bind(m, client):
    """The message to send on to slapd, or None when answered here."""
    b = parse_bind(m)
    if not b:
        return m
    msgid, version, name, pw, auth, controls = b
    if pw and b'=' in name:                    # a DN with a password: slapd checks it
        return m
    dn = await lookup(name.decode('utf-8', 'replace')) if pw and name else None
    if dn is None:
        client.write(enc(0x30, msgid + enc(0x61, b'\x0a\x01\x31' + enc(4, b'') + enc(4, AD_49))))
        return None
    return enc(0x30, msgid + enc(0x60, version + enc(4, dn) + auth) + controls)


async def pump(r, w, fix=None, client=None):
    while (m := await read_msg(r)) is not None:
        if fix:
            m = await fix(m, client)
        if m:
            w.write(m)
        await w.drain()


async def handle(cr, cw):
    try:
        sr, sw = await asyncio.open_connection(*SLAPD)
    except OSError:
        cw.close()
        return
    tasks = [asyncio.create_task(pump(cr, sw, fix_bind, cw)), asyncio.create_task(pump(sr, cw))]
    await asyncio.wait(tasks, return_when=asyncio.FIRST_COMPLETED)
    for t in tasks:
        t.cancel()
    await asyncio.gather(*tasks, return_exceptions=True)
    for w in (sw, cw):
        w.close()


async def main():
    server = await asyncio.start_server(handle, *LISTEN, reuse_address=True)
    print('relay %s:%d -> slapd %s:%d' % (LISTEN + SLAPD), file=sys.stderr, flush=True)
    async with server:
        await server.serve_forever()


if __name__ == '__main__':
    asyncio.run(main())
