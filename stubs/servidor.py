#!/usr/bin/env python3
# Servidor de prueba: un pequeño sustituto del servidor de anuncios de la empresa
# (www.listings-host.example), para las ejecuciones y las pruebas de aquí. No es el
# servidor real: contesta, a partir de stubs/datos.json, cada dirección que piden
# Updater, AdvertisementSaveTask, ContactSaveTask, DownloadJob/ServiceEndpoint y
# ConnectionMonitor. Solo usa la biblioteca estándar de Python 3.
#
#   python3 stubs/servidor.py --puerto 8765      sirve HTTP en 127.0.0.1:8765 como destino de
#                                                 http_proxy=http://127.0.0.1:8765 (las peticiones
#                                                 llegan con la URL absoluta http://www.listings-host.example/...)
#   python3 stubs/servidor.py --puerto 0 --hasta-cerrar-entrada
#                                                 un puerto libre (lo imprime); termina al cerrarse su entrada
#   python3 stubs/servidor.py --fichero RUTA     escribe el fichero codificado que lee
#                                                 Updater.UpdateByServerFile(RUTA) y termina
#
# Direcciones (claves de configuración en el motor):
#   /conexion                         comprobación de conexión (CheckIfDorleVanConnection, ConnectionMonitor)
#   /                                 página de inicio (CheckIfInternetConnection)
#   /version_bd.txt                   versión de la base de datos (uri_version_bd; ?version=X contesta X, para probar otra versión)
#   /listas/<lista>                   provincias, municipios, localidades, ... (uri_listas), codificado
#   /actualizacion?init=A-M-D&end=A-M-D   {"casas","contactos","acciones"} modificados en [init, end) (uri_actualizacion), codificado
#   /publicidad                       anuncios (uri_publicidad), codificado
#   /imagenes/<id_casa>/<calidad>/<foto>   foto de una casa (carpeta_imagenes, imagenes_*)
#   /visitas/<id_casa>/<nombre>, /servicio/visitas/<id_casa>/<nombre>   visita virtual (uri_visitas_virtuales, uri_servicio)
#   /<avatarserver>, /<server_resource>    avatar de un contacto, banner de un anuncio
# Las respuestas JSON van codificadas como las del servidor real: Utils.DecodeText con la clave Xkey por defecto.

import argparse
import datetime
import json
import os
import random
import sys
import threading
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

DATOS = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'datos.json')
HOSTS = ('www.listings-host.example', 'listings-host.example')
LISTAS = ('provincias', 'municipios', 'localidades', 'estados_casa', 'tipos_casa', 'extras',
          'servicios', 'tipos_construccion', 'tipos_cocina')
CALIDADES = ('ultra', 'alta', 'media', 'baja')

# --- Codificación: inversa de Utils.DecodeText con la clave Xkey por defecto ---
S = '{}[]":,0123456789abcdefghijklmnopqrstuvwxyz'
CODIFICA = {S[(i + 7) % len(S)]: S[i] for i in range(len(S))}   # carácter claro -> codificado
RELLENO = 'ABCDEFGHIJKLMNOPQRSTUVWXYZ'                           # nunca se decodifica a '}' ni a ']'


def codificar(claro, rnd=None):
    """Texto que Utils.DecodeText devuelve como 'claro' (ASCII: json.dumps escapa lo demás)."""
    rnd = rnd or random.Random(1)
    limpio = [CODIFICA.get(c, c) for c in claro]
    limpio += [rnd.choice(RELLENO) for _ in range(16)]   # relleno final: DecodeText lo corta tras el último "}" o "]" y, con cuenta impar, pierde el último carácter
    while len(limpio) < 700:              # el cuerpo debe pasar de los bloques de basura
        limpio.append(rnd.choice(RELLENO))
    c = len(limpio)
    mitad = c // 2
    basico = [None] * c
    for j in range(mitad):
        basico[2 * j] = limpio[j]
        basico[2 * j + 1] = limpio[mitad + j]
    if c % 2 == 1:
        basico[c - 1] = limpio[c - 1]
    expandido = []                        # un carácter de basura en las posiciones 1, 8, 15, ...
    for ch in basico:
        if len(expandido) % 7 == 1:
            expandido.append(rnd.choice(RELLENO))
        expandido.append(ch)
    b = len(expandido)
    cuenta = b // 3
    cuerpo = [None] * b
    for i in range(cuenta):
        cuerpo[3 * i] = expandido[cuenta + i]
        cuerpo[3 * i + 1] = expandido[i]
        cuerpo[3 * i + 2] = expandido[2 * cuenta + i]
    for k in range(3 * cuenta, b):
        cuerpo[k] = expandido[k]
    cuerpo = ''.join(cuerpo)
    basura = lambda: ''.join(rnd.choice(RELLENO) for _ in range(10))
    return basura() + cuerpo[:165] + basura() + cuerpo[165:543] + basura() + cuerpo[543:] + basura()


# --- JPEG mínimo (8x8, gris liso), hecho aquí: no hay ficheros binarios en el repositorio ---
def jpeg(nombre):
    gris = 64 + zlib.crc32(nombre.encode('utf-8')) % 128     # un gris distinto por nombre
    dc = 8 * (gris - 128)                                       # coeficiente DC del bloque (tabla de cuantización de unos)
    cat = abs(dc).bit_length()
    bits = '0'                                                  # código Huffman DC (un solo símbolo: 'cat')
    if cat:
        valor = dc if dc > 0 else dc + (1 << cat) - 1
        bits += format(valor, '0%db' % cat)
    bits += '0'                                                 # código Huffman AC: EOB
    bits += '1' * (-len(bits) % 8)
    datos = bytearray()
    for i in range(0, len(bits), 8):
        byte = int(bits[i:i + 8], 2)
        datos.append(byte)
        if byte == 0xFF:
            datos.append(0)

    def segmento(marca, cuerpo):
        return bytes([0xFF, marca]) + (len(cuerpo) + 2).to_bytes(2, 'big') + cuerpo

    return (b'\xff\xd8'
            + segmento(0xE0, b'JFIF\x00\x01\x01\x00\x00\x01\x00\x01\x00\x00')
            + segmento(0xDB, b'\x00' + b'\x01' * 64)
            + segmento(0xC0, b'\x08\x00\x08\x00\x08\x01\x01\x11\x00')
            + segmento(0xC4, b'\x00' + b'\x01' + b'\x00' * 15 + bytes([cat]))
            + segmento(0xC4, b'\x10' + b'\x01' + b'\x00' * 15 + b'\x00')
            + segmento(0xDA, b'\x01\x01\x00\x00\x3f\x00')
            + bytes(datos) + b'\xff\xd9')


# --- Datos ---
def cargar():
    with open(DATOS, encoding='utf-8') as f:
        datos = json.load(f)
    # como el servidor real, cada objeto lleva todas sus claves (null si no aplica): el motor lee item[clave] sin ContainsKey
    for accion in datos['acciones']:
        for clave in ('precio', 'periodo', 'condicion', 'descripcion', 'servicios'):
            accion.setdefault(clave, None)
    for casa in datos['casas']:
        casa.setdefault('visita_virtual_server', None)
    return datos


def fecha(texto):
    a, m, d = (int(x) for x in texto.split('-'))
    return datetime.date(a, m, d)


def actualizacion(datos, init=None, end=None):
    """casas, contactos y acciones con fecha_modificado en [init, end) (todas si no hay fechas)."""
    def dentro(item):
        f = fecha(item['fecha_modificado'])
        return (init is None or init <= f) and (end is None or f < end)
    return {clave: [x for x in datos[clave] if dentro(x)] for clave in ('casas', 'contactos', 'acciones')}


def ficheros(datos):
    """Nombres de fichero que el servidor sirve: fotos, visitas virtuales, avatares y banners."""
    fotos = {(str(c['id']), f['original_name']) for c in datos['casas'] for f in c.get('fotos', [])}
    visitas = {(str(c['id']), c['visita_virtual_server']) for c in datos['casas'] if c.get('visita_virtual_server')}
    otros = {c['avatarserver'] for c in datos['contactos'] if c.get('avatarserver')}
    otros |= {p['server_resource'] for p in datos['publicidad'] if p.get('server_resource')}
    return fotos, visitas, otros


class Manejador(BaseHTTPRequestHandler):
    server_version = 'listings-host-stub/1.0'

    def log_message(self, formato, *args):
        sys.stderr.write('servidor: %s\n' % (formato % args))

    def responder(self, codigo, cuerpo=b'', tipo='text/plain; charset=us-ascii'):
        if isinstance(cuerpo, str):
            cuerpo = cuerpo.encode('ascii')
        self.send_response(codigo)
        self.send_header('Content-Type', tipo)
        self.send_header('Content-Length', str(len(cuerpo)))
        self.end_headers()
        if self.command != 'HEAD':
            self.wfile.write(cuerpo)

    def json(self, valor):
        self.responder(200, codificar(json.dumps(valor)))

    def do_HEAD(self):
        self.do_GET()

    def do_GET(self):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get('Host', '').split(':')[0]).lower()
        if url.scheme not in ('', 'http') or (host and host not in HOSTS and host not in ('127.0.0.1', 'localhost')):
            return self.responder(502, 'solo se sirve www.listings-host.example')
        ruta = unquote(url.path)
        partes = [p for p in ruta.split('/') if p]
        datos = cargar()
        fotos, visitas, otros = ficheros(datos)

        if ruta in ('', '/'):
            return self.responder(200, 'Habana Oasis\n', 'text/html')
        if partes == ['conexion']:
            return self.responder(200, 'OK\n')
        if partes == ['version_bd.txt']:
            version = parse_qs(url.query).get('version', [datos['version_bd']])[0]   # ?version=X: un servidor de otra versión
            return self.responder(200, version + '\n')
        if len(partes) == 2 and partes[0] == 'listas' and partes[1] in LISTAS:
            return self.json(datos[partes[1]])
        if partes == ['actualizacion']:
            q = parse_qs(url.query)
            try:
                init = fecha(q['init'][0]) if 'init' in q else None
                end = fecha(q['end'][0]) if 'end' in q else None
            except ValueError:
                return self.responder(400, 'fechas no validas\n')
            return self.json(actualizacion(datos, init, end))
        if partes == ['publicidad']:
            return self.json(datos['publicidad'])
        if len(partes) == 4 and partes[0] == 'imagenes' and partes[2] in CALIDADES and (partes[1], partes[3]) in fotos:
            return self.responder(200, jpeg(partes[3] + partes[2]), 'image/jpeg')
        if partes[:1] == ['servicio']:
            if self.headers.get('apikey') is None:
                return self.responder(403, 'falta apikey\n')
            partes = partes[1:]
        if len(partes) == 3 and partes[0] == 'visitas' and (partes[1], partes[2]) in visitas:
            return self.responder(200, jpeg('visita' + partes[1] + partes[2]), 'image/jpeg')
        if '/'.join(partes) in otros:
            return self.responder(200, jpeg(ruta), 'image/jpeg')
        return self.responder(404, 'no existe\n')


def main():
    p = argparse.ArgumentParser(description='Sustituto del servidor de anuncios de la empresa, para pruebas.')
    g = p.add_mutually_exclusive_group(required=True)
    g.add_argument('--puerto', type=int, help='puerto local donde servir (0 = uno libre)')
    g.add_argument('--fichero', help='escribe aquí el fichero codificado para UpdateByServerFile y termina')
    p.add_argument('--hasta-cerrar-entrada', action='store_true',
                   help='termina cuando se cierra su entrada estándar (cuando muere el proceso que lo arrancó)')
    a = p.parse_args()

    if a.fichero:
        with open(a.fichero, 'w', encoding='ascii') as f:
            f.write(codificar(json.dumps(actualizacion(cargar()))))
        print('fichero del servidor escrito en %s' % a.fichero)
        return

    servidor = ThreadingHTTPServer(('127.0.0.1', a.puerto), Manejador)
    servidor.daemon_threads = True
    print('servidor de prueba en http://127.0.0.1:%d (use http_proxy=http://127.0.0.1:%d)'
          % (servidor.server_address[1], servidor.server_address[1]), flush=True)
    if a.hasta_cerrar_entrada:
        def vigilar():
            sys.stdin.read()
            servidor.shutdown()
        threading.Thread(target=vigilar, daemon=True).start()
    try:
        servidor.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
