/* Stand-in for the native online plug-in GalaxyPlugin: sign-in, lobbies, packets, presence, stats and leaderboards for processes on this machine, shared through a folder. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <stdarg.h>
#include <unistd.h>
#include <fcntl.h>
#include <signal.h>
#include <errno.h>
#include <time.h>
#include <dirent.h>
#include <sys/file.h>
#include <sys/stat.h>

typedef int64_t i64;
typedef uint64_t u64;
typedef unsigned long long ull;
#define ANY (~0ULL)

/* ---- records: every file of the folder is a list of lines "tag\tid\tkey\tvalue" ---- */
typedef struct { char t; u64 id; char *k, *v; } R;
typedef struct { int n; R *r; } Tab;

static char root[512], dbg[600], myname[256];
static int lkfd = -1, lkdepth;
static u64 me;
static int signedin;

static const char *P(const char *fmt, ...) {
	static char b[8][800]; static int i;
	char *s = b[i++ & 7]; va_list a; va_start(a, fmt); vsnprintf(s, 800, fmt, a); va_end(a); return s;
}
static char *ring[16]; static int ri;
static const char *ret(const char *s) {
	free(ring[ri]); char *r = ring[ri] = strdup(s ? s : ""); ri = (ri + 1) & 15; return r;
}
static const char *fname(const char *s) {
	char b[256]; int i = 0;
	for (; s[i] && i < 255; i++) b[i] = (s[i] >= 'a' && s[i] <= 'z') || (s[i] >= 'A' && s[i] <= 'Z') || (s[i] >= '0' && s[i] <= '9') || s[i] == '-' ? s[i] : '_';
	b[i] = 0; return ret(b);
}
static char *slurp(const char *p, size_t *n) {
	FILE *f = fopen(p, "rb"); if (!f) return 0;
	size_t c = 4096, l = 0, k; char *b = malloc(c + 1);
	while ((k = fread(b + l, 1, c - l, f)) > 0) { l += k; if (l == c) b = realloc(b, (c *= 2) + 1); }
	fclose(f); b[l] = 0; if (n) *n = l; return b;
}
static void lock(void) { if (!lkdepth++) flock(lkfd, LOCK_EX); }
static void unlock(void) { if (!--lkdepth) flock(lkfd, LOCK_UN); }
static int alive(u64 pid) { return pid > 0 && (kill((pid_t)pid, 0) == 0 || errno == EPERM); }

static void tadd(Tab *T, char t, u64 id, const char *k, const char *v) {
	T->r = realloc(T->r, (T->n + 1) * sizeof(R));
	T->r[T->n++] = (R){ t, id, strdup(k ? k : ""), strdup(v ? v : "") };
}
static void tfree(Tab *T) {
	for (int i = 0; i < T->n; i++) { free(T->r[i].k); free(T->r[i].v); }
	free(T->r); T->n = 0; T->r = 0;
}
static int hit(R *r, char t, u64 id, const char *k) { return r->t == t && (id == ANY || r->id == id) && (!k || !strcmp(r->k, k)); }
static R *tfind(Tab *T, char t, u64 id, const char *k) {
	for (int i = 0; i < T->n; i++) if (hit(&T->r[i], t, id, k)) return &T->r[i];
	return 0;
}
static R *tnth(Tab *T, char t, u64 id, int n) {
	for (int i = 0; i < T->n; i++) if (hit(&T->r[i], t, id, 0) && !n--) return &T->r[i];
	return 0;
}
static int tcount(Tab *T, char t, u64 id) { int c = 0; for (int i = 0; i < T->n; i++) c += hit(&T->r[i], t, id, 0); return c; }
static void tdel(Tab *T, char t, u64 id, const char *k) {
	int j = 0;
	for (int i = 0; i < T->n; i++) if (hit(&T->r[i], t, id, k)) { free(T->r[i].k); free(T->r[i].v); } else T->r[j++] = T->r[i];
	T->n = j;
}
static void tset(Tab *T, char t, u64 id, const char *k, const char *v) {
	R *r = tfind(T, t, id, k);
	if (r) { free(r->v); r->v = strdup(v); } else tadd(T, t, id, k, v);
}
static char *unesc(char *s) {
	char *d = s, *o = s;
	for (; *s; s++) if (*s == '\\' && s[1]) { s++; *d++ = *s == 't' ? '\t' : *s == 'n' ? '\n' : *s; } else *d++ = *s;
	*d = 0; return o;
}
static void esc(FILE *f, const char *s) {
	for (; *s; s++) if (*s == '\t') fputs("\\t", f); else if (*s == '\n') fputs("\\n", f); else if (*s == '\\') fputs("\\\\", f); else fputc(*s, f);
}
static void tload(Tab *T, const char *p) {
	T->n = 0; T->r = 0;
	char *b = slurp(p, 0), *l, *e; if (!b) return;
	for (l = b; *l; l = e) {
		e = strchr(l, '\n'); if (e) *e++ = 0; else e = l + strlen(l);
		char *f[4] = { l, 0, 0, 0 };
		for (int i = 1; i < 4 && f[i - 1]; i++) { char *t = strchr(f[i - 1], '\t'); if (t) { *t = 0; f[i] = t + 1; } }
		if (f[3]) tadd(T, *f[0], strtoull(f[1], 0, 10), unesc(f[2]), unesc(f[3]));
	}
	free(b);
}
static void tsave(Tab *T, const char *p) {
	const char *tmp = P("%s.%d", p, (int)getpid()); FILE *f = fopen(tmp, "w"); if (!f) return;
	for (int i = 0; i < T->n; i++) {
		R *r = &T->r[i]; fprintf(f, "%c\t%llu\t", r->t, (ull)r->id); esc(f, r->k); fputc('\t', f); esc(f, r->v); fputc('\n', f);
	}
	fclose(f); rename(tmp, p);
}
/* same records (t,id) with the same values in both */
static int same(Tab *A, Tab *B, char t, u64 id) {
	if (tcount(A, t, id) != tcount(B, t, id)) return 0;
	for (int i = 0; i < A->n; i++) if (hit(&A->r[i], t, id, 0)) { R *r = tfind(B, t, id, A->r[i].k); if (!r || strcmp(r->v, A->r[i].v)) return 0; }
	return 1;
}

#define LP(id) P("%s/lobbies/%lld", root, (long long)(id))
#define MP(id) P("%s/lobbies/%lld.m", root, (long long)(id))
#define UP(id) P("%s/users/%llu", root, (ull)(id))
#define IP(id) P("%s/inbox/%llu", root, (ull)(id))
#define SP(n) P("%s/stats/%s", root, fname(n))
#define BP(n) P("%s/lb/%s", root, fname(n))

static u64 newid(void) {
	lock();
	char *b = slurp(P("%s/next", root), 0); u64 id = b ? strtoull(b, 0, 10) : 0; free(b);
	if (id < 1000) id = 1000;
	FILE *f = fopen(P("%s/next", root), "w"); if (f) { fprintf(f, "%llu\n", (ull)id + 1); fclose(f); }
	unlock(); return id;
}

/* ---- events, delivered only inside ProcessData ---- */
enum { AUTH_OK, AUTH_FAIL, AUTH_LOST, USERDATA, TICKET_OK, TICKET_FAIL, OPSTATE, FRIENDS_OK, FRIENDS_FAIL, JOINREQ, PERSONA,
	RP_OK, RP_FAIL, OVERLAY, LIST_OK, LIST_NONE, LIST_FAIL, M_JOIN, M_LEFT, ENT_OK, ENT_FULL, ENT_FAIL, LEFT, CRE_OK, CRE_FAIL,
	MSG, MDATA, LDATA, OWNER, BECOME, P2P, P2P_SRV, ST_OK, ST_FAIL, STORE_OK, STORE_FAIL, ACH, LBS_OK, LBS_FAIL, LBE_OK, LBE_FAIL,
	LBU_OK, LBU_FAIL, NCB };
/* argument shapes of the callbacks, one letter per slot above */
static const char sig[] = "0i000ii0ijp0iii00mmllllllgmlmlccup0is0iSSUF";
_Static_assert(sizeof sig == NCB + 1, "one shape per callback");
static void *cb[NCB];
typedef struct { unsigned rank; int score; u64 id; } LE;
typedef struct Ev { int t; i64 a, b; int c, d; char *s; LE *e; int ne; struct Ev *nx; } Ev;
static Ev *qh, *qt;
static Ev *q(int t, i64 a, i64 b, int c, int d, const char *s) {
	Ev *e = calloc(1, sizeof *e); e->t = t; e->a = a; e->b = b; e->c = c; e->d = d; e->s = s ? strdup(s) : 0;
	if (qt) qt->nx = e; else qh = e;
	qt = e; return e;
}
static LE *cur; static int ncur;

typedef struct Pk { int chan, len; i64 from; char *d; struct Pk *nx; } Pk;
static Pk *pk;
static Pk *pkpop(int chan) {
	Pk **pp = &pk; while (*pp && (*pp)->chan != chan) pp = &(*pp)->nx;
	Pk *p = *pp; if (p) *pp = p->nx;
	return p;
}

static void fire(Ev *e) {
	void *f = cb[e->t];
	if (e->t == AUTH_OK) signedin = 1;
	if (e->t == LBE_OK) { free(cur); cur = e->e; ncur = e->ne; e->e = 0; }
	if (e->t == P2P && !f) { Pk *p = pkpop(e->d); if (p) { free(p->d); free(p); } }
	if (!f) return;
	switch (sig[e->t]) {
	case '0': ((void (*)(void))f)(); break;
	case 'i': ((void (*)(int))f)(e->c); break;
	case 'l': ((void (*)(i64))f)(e->a); break;
	case 'm': ((void (*)(i64, u64))f)(e->a, e->b); break;
	case 'j': ((void (*)(u64, const char *))f)(e->a, e->s); break;
	case 'p': ((void (*)(u64, int))f)(e->a, e->c); break;
	case 'u': ((void (*)(u64))f)(e->a); break;
	case 'g': ((void (*)(i64, i64, int, int))f)(e->a, e->b, e->c, e->d); break;
	case 'c': ((void (*)(int, unsigned char))f)(e->c, e->d); break;
	case 's': ((void (*)(const char *))f)(e->s); break;
	case 'S': ((void (*)(const char *, int))f)(e->s, e->c); break;
	case 'U': ((void (*)(const char *, int, unsigned, unsigned))f)(e->s, e->c, e->d, (unsigned)e->a); break;
	case 'F': ((void (*)(const char *, int, int))f)(e->s, e->c, e->d); break;
	}
}

/* ---- users: users/<id> holds N name, P pid, R presence, U user data ---- */
static int online(u64 id) {
	if (id == me && me) return 1;
	Tab U; tload(&U, UP(id)); R *p = tfind(&U, 'P', ANY, 0); int a = p && alive(p->id); tfree(&U); return a;
}
static const char *uname(u64 id) {
	if (id == me && me) return myname;
	Tab U; tload(&U, UP(id)); R *n = tfind(&U, 'N', ANY, 0); const char *s = ret(n ? n->k : ""); tfree(&U); return s;
}
static void uput(char t, const char *k, const char *v) {
	if (!me) return;
	lock(); Tab U; tload(&U, UP(me));
	if (v) tset(&U, t, 0, k, v); else tdel(&U, t, ANY, k);
	tsave(&U, UP(me)); tfree(&U); unlock();
}
static void usend(u64 to, int type, int chan, const void *d, int len) {
	lock(); FILE *f = fopen(IP(to), "ab");
	if (f) { unsigned char h[14] = { type, chan }; memcpy(h + 2, &me, 8); memcpy(h + 10, &len, 4); fwrite(h, 1, 14, f); fwrite(d, 1, len, f); fclose(f); }
	unlock();
}
static u64 *fl; static int nf;
static void friends(void) {
	nf = 0; DIR *d = opendir(P("%s/users", root)); struct dirent *e; char *end;
	while (d && (e = readdir(d))) {
		u64 id = strtoull(e->d_name, &end, 10);
		if (!*end && id && id != me && online(id)) { fl = realloc(fl, (nf + 1) * sizeof *fl); fl[nf++] = id; }
	}
	if (d) closedir(d);
}

/* a user signs in again with the lowest id it had before that no running process holds */
static u64 known(const char *name) {
	u64 id = 0; DIR *d = opendir(P("%s/users", root)); struct dirent *e; char *end;
	while (d && (e = readdir(d))) {
		u64 i = strtoull(e->d_name, &end, 10);
		if (!*end && i && (!id || i < id) && !online(i) && !strcmp(uname(i), name)) id = i;
	}
	if (d) closedir(d);
	return id;
}

/* ---- lobbies: lobbies/<id> holds O owner, X max, Y type, J joinable, D data, M member (key = pid), m member data ---- */
typedef struct { i64 id; Tab s; long off; } J;
static J jl[16]; static int nj;
typedef struct { i64 lobby, from; int len; char *d; } Msg;
static Msg *ms; static int nms;
static Tab flt;
static i64 *ll; static int nl;

static J *jfind(i64 id) { for (int i = 0; i < nj; i++) if (jl[i].id == id) return &jl[i]; return 0; }
static void jdrop(J *j) { tfree(&j->s); *j = jl[--nj]; }
static void lrm(Tab *L, u64 m) {
	tdel(L, 'M', m, 0); tdel(L, 'm', m, 0);
	R *o = tfind(L, 'O', ANY, 0), *f = tfind(L, 'M', ANY, 0);
	if (o && o->id == m) o->id = f ? f->id : 0;
}
/* loads a lobby (lock held), drops members whose process is gone, deletes it when empty */
static int lopen(i64 id, Tab *L) {
	tload(L, LP(id)); int ch = 0;
	for (int i = 0; i < L->n; i++) if (L->r[i].t == 'M' && !alive(strtoull(L->r[i].k, 0, 10))) { lrm(L, L->r[i].id); ch = 1; i = -1; }
	if (!tfind(L, 'M', ANY, 0)) { if (L->n) { unlink(LP(id)); unlink(MP(id)); } tfree(L); return 0; }
	if (ch) tsave(L, LP(id));
	return 1;
}
static int lget(i64 id, Tab *L) { if (lkfd < 0) { L->n = 0; L->r = 0; return 0; } lock(); int ok = lopen(id, L); unlock(); return ok; }
static void lleave(i64 id) {
	lock(); Tab L;
	if (lopen(id, &L)) {
		lrm(&L, me);
		if (tfind(&L, 'M', ANY, 0)) tsave(&L, LP(id)); else { unlink(LP(id)); unlink(MP(id)); }
		tfree(&L);
	}
	unlock();
}
static long fsize(const char *p) { struct stat s; return stat(p, &s) ? 0 : s.st_size; }
static int lmod(i64 id, char t, const char *k, const char *v) {
	if (lkfd < 0) return 0;
	lock(); Tab L;
	int ok = lopen(id, &L) && tfind(&L, 'M', me, 0) && (t == 'm' || tfind(&L, 'O', me, 0));
	if (ok) { u64 w = t == 'm' ? me : 0; if (v) tset(&L, t, w, k, v); else tdel(&L, t, w, k); tsave(&L, LP(id)); }
	tfree(&L); unlock(); return ok;
}

static void poll_lobby(J *j) {
	Tab N, *O = &j->s; i64 id = j->id; char *b = 0; size_t n = 0;
	lock();
	int ok = lopen(id, &N) && tfind(&N, 'M', me, 0);
	if (ok && fsize(MP(id)) > j->off) { FILE *f = fopen(MP(id), "rb"); if (f) { fseek(f, j->off, SEEK_SET); b = malloc(fsize(MP(id)) - j->off + 1); n = fread(b, 1, fsize(MP(id)) - j->off, f); fclose(f); } }
	unlock();
	if (!ok) { tfree(&N); jdrop(j); q(LEFT, id, 0, 0, 0, 0); return; }
	for (int i = 0; i < N.n; i++) if (N.r[i].t == 'M' && !tfind(O, 'M', N.r[i].id, 0)) q(M_JOIN, id, N.r[i].id, 0, 0, 0);
	for (int i = 0; i < O->n; i++) if (O->r[i].t == 'M' && !tfind(&N, 'M', O->r[i].id, 0)) q(M_LEFT, id, O->r[i].id, 0, 0, 0);
	R *a = tfind(O, 'O', ANY, 0), *o = tfind(&N, 'O', ANY, 0);
	if (o && (!a || a->id != o->id)) { q(OWNER, id, o->id, 0, 0, 0); if (o->id == me) q(BECOME, id, 0, 0, 0, 0); }
	if (!same(O, &N, 'D', 0)) q(LDATA, id, 0, 0, 0, 0);
	for (int i = 0; i < N.n; i++) if (N.r[i].t == 'M' && !same(O, &N, 'm', N.r[i].id)) q(MDATA, id, N.r[i].id, 0, 0, 0);
	tfree(O); *O = N;
	size_t p = 0; int len;
	while (p + 12 <= n && (memcpy(&len, b + p + 8, 4), p + 12 + len <= n)) {
		ms = realloc(ms, (nms + 1) * sizeof *ms); Msg *m = &ms[nms];
		m->lobby = id; memcpy(&m->from, b + p, 8); m->len = len; m->d = malloc(len + 1); memcpy(m->d, b + p + 12, len);
		q(MSG, id, m->from, nms++, len, 0); p += 12 + len;
	}
	j->off += p; free(b);
}
static void poll_inbox(void) {
	size_t n; char *b;
	if (fsize(IP(me)) <= 0) return;
	lock(); b = slurp(IP(me), &n); if (truncate(IP(me), 0)) {} unlock();
	for (size_t p = 0; b && p + 14 <= n;) {
		int len; i64 from; memcpy(&from, b + p + 2, 8); memcpy(&len, b + p + 10, 4);
		if (p + 14 + len > n) break;
		if (b[p]) { char *s = strndup(b + p + 14, len); q(JOINREQ, from, 0, 0, 0, s); free(s); }
		else {
			Pk *k = calloc(1, sizeof *k), **pp = &pk; k->chan = (unsigned char)b[p + 1]; k->len = len; k->from = from; k->d = malloc(len + 1); memcpy(k->d, b + p + 14, len);
			while (*pp) pp = &(*pp)->nx;
			*pp = k; q(P2P, 0, 0, len, k->chan, 0);
		}
		p += 14 + len;
	}
	free(b);
}

/* ---- stats: stats/<name> holds S stat, A achievement (id = unlock time); leaderboards: lb/<name> holds E (id = user, key = name, value = score) ---- */
static Tab st;
static double sget(const char *n, u64 uid) {
	Tab T, *t = &st; if (uid && uid != me) { tload(&T, SP(uname(uid))); t = &T; }
	R *r = tfind(t, 'S', 0, n); double v = r ? atof(r->v) : 0;
	if (t == &T) tfree(&T);
	return v;
}
static void sset(const char *n, double v) { char b[64]; snprintf(b, sizeof b, "%.17g", v); tset(&st, 'S', 0, n, b); }
static int lbcmp(const void *x, const void *y) {
	const R *a = x, *b = y; long d = atol(b->v) - atol(a->v); return d ? (d > 0 ? 1 : -1) : strcmp(a->k, b->k);
}
static void lbload(const char *n, Tab *T) { tload(T, BP(n)); qsort(T->r, T->n, sizeof(R), lbcmp); }
static int lbidx(Tab *T, const char *who) { for (int i = 0; i < T->n; i++) if (!strcmp(T->r[i].k, who)) return i; return -1; }
static void lbreq(const char *n, long long lo, long long hi, const u64 *users, unsigned nu) {
	if (!signedin) { q(LBE_FAIL, 0, 0, 0, 0, n); return; }
	Tab T; lbload(n, &T); Ev *e = q(LBE_OK, 0, 0, 0, 0, n); e->e = malloc((T.n + 1) * sizeof(LE));
	for (int i = 0; i < T.n; i++) {
		int in = users ? 0 : i >= lo && i <= hi;
		for (unsigned u = 0; users && u < nu; u++) in |= !strcmp(uname(users[u]), T.r[i].k);
		if (in) e->e[e->ne++] = (LE){ i + 1, atoi(T.r[i].v), T.r[i].id };
	}
	e->c = e->ne; tfree(&T);
}

/* ---- an uncompressed grey PNG of w x w pixels ---- */
static uint32_t crc(uint32_t c, const unsigned char *p, size_t n) {
	c = ~c; while (n--) { c ^= *p++; for (int k = 0; k < 8; k++) c = c >> 1 ^ (0xEDB88320u & -(c & 1)); }
	return ~c;
}
static void be(unsigned char *b, uint32_t v) { b[0] = v >> 24; b[1] = v >> 16; b[2] = v >> 8; b[3] = v; }
static void chunk(FILE *f, const char *t, const unsigned char *d, uint32_t n) {
	unsigned char h[8], c[4]; be(h, n); memcpy(h + 4, t, 4); be(c, crc(crc(0, h + 4, 4), d, n));
	fwrite(h, 1, 8, f); fwrite(d, 1, n, f); fwrite(c, 1, 4, f);
}
static void png(const char *path, int w) {
	size_t rn = (size_t)w * (w + 1), p = 0; uint32_t a = 1, s = 0;
	unsigned char *z = malloc(rn + (rn / 65535 + 1) * 5 + 6), *o = z, hd[13] = { 0 };
	*o++ = 0x78; *o++ = 1;
	while (p < rn) {
		size_t n = rn - p > 65535 ? 65535 : rn - p;
		*o++ = p + n == rn; *o++ = n; *o++ = n >> 8; *o++ = ~n; *o++ = ~n >> 8;
		for (size_t i = 0; i < n; i++, p++) { o[i] = p % (w + 1) ? 0xB4 : 0; a = (a + o[i]) % 65521; s = (s + a) % 65521; }
		o += n;
	}
	be(o, s << 16 | a); o += 4;
	be(hd, w); be(hd + 4, w); hd[8] = 8;
	FILE *f = fopen(path, "wb");
	if (f) { fwrite("\x89PNG\r\n\x1a\n", 1, 8, f); chunk(f, "IHDR", hd, 13); chunk(f, "IDAT", z, o - z); chunk(f, "IEND", 0, 0); fclose(f); }
	free(z);
}

/* ======== Galaxy.Api ======== */
const char *GetDebugMessage(void) { return dbg[0] ? dbg : 0; }
void ClearDebugMessage(void) { dbg[0] = 0; }
int IsDebugMessage(void) { return dbg[0] != 0; }
int TWAGInit(void) {
	if (lkfd >= 0) return 1;
	dbg[0] = 0;
	const char *r = getenv("STANDIN_LOBBIES"); if (!r || !*r) r = "/tmp/galaxy-lobbies";
	char b[512]; snprintf(b, sizeof b, "%s", r);
	for (char *s = b + 1; *s; s++) if (*s == '/') { *s = 0; mkdir(b, 0777); *s = '/'; }
	mkdir(b, 0777);
	if (!realpath(b, root)) snprintf(root, sizeof root, "%s", b);
	const char *sub[] = { "lobbies", "users", "inbox", "stats", "lb", "avatars" };
	for (int i = 0; i < 6; i++) mkdir(P("%s/%s", root, sub[i]), 0777);
	lkfd = open(P("%s/lock", root), O_RDWR | O_CREAT | O_CLOEXEC, 0666);
	if (lkfd < 0) { snprintf(dbg, sizeof dbg, "GalaxyPlugin stand-in: cannot use the folder %s: %s", root, strerror(errno)); return 0; }
	return 1;
}
int TWAGInitLocal(const char *peerPath) { (void)peerPath; return TWAGInit(); }
void ProcessData(void) {
	static struct timespec last; struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t);
	if (me && lkfd >= 0 && (t.tv_sec - last.tv_sec) * 1000000000L + t.tv_nsec - last.tv_nsec > 20000000L) {
		last = t; poll_inbox();
		for (int i = nj - 1; i >= 0; i--) poll_lobby(&jl[i]);
	}
	int n = 0; for (Ev *e = qh; e; e = e->nx) n++;
	while (n-- > 0 && qh) {
		Ev *e = qh; qh = e->nx; if (!qh) qt = 0;
		fire(e); free(e->s); free(e->e); free(e);
	}
}
void Shutdown(void) {
	if (lkfd < 0) return;
	while (nj) { lleave(jl[0].id); jdrop(&jl[0]); }
	if (me) { lock(); Tab U; tload(&U, UP(me)); tdel(&U, 'P', ANY, 0); tdel(&U, 'R', ANY, 0); tadd(&U, 'P', 0, "", ""); tsave(&U, UP(me)); tfree(&U); unlock(); }
	while (qh) { Ev *e = qh; qh = e->nx; free(e->s); free(e->e); free(e); }
	qt = 0;
	while (pk) { Pk *p = pk; pk = p->nx; free(p->d); free(p); }
	tfree(&st); tfree(&flt); me = 0; signedin = 0; close(lkfd); lkfd = -1;
}

/* ======== Galaxy.User ======== */
void BindAuthListener(void *ok, void *fail, void *lost) { cb[AUTH_OK] = ok; cb[AUTH_FAIL] = fail; cb[AUTH_LOST] = lost; }
void BindUserDataListener(void *f) { cb[USERDATA] = f; }
void BindEncryptedAppTicketListener(void *ok, void *fail) { cb[TICKET_OK] = ok; cb[TICKET_FAIL] = fail; }
void BindOperationalStateChangeListener(void *f) { cb[OPSTATE] = f; }
static void signin(const char *name) {
	if (lkfd < 0) { q(AUTH_FAIL, 0, 0, 1, 0, 0); return; }
	if (!me) {
		snprintf(myname, sizeof myname, "%s", name && *name ? name : "player");
		lock(); me = known(myname); if (!me) me = newid();
		Tab U = { 0 }; tadd(&U, 'N', 0, myname, ""); tadd(&U, 'P', getpid(), "", ""); tsave(&U, UP(me)); tfree(&U);
		tload(&st, SP(myname)); unlock();
	}
	q(AUTH_OK, 0, 0, 0, 0, 0); q(OPSTATE, 0, 0, 3, 0, 0);
}
static const char *localuser(void) { const char *u = getenv("STANDIN_USER"); return u && *u ? u : getenv("USER"); }
void UserSignIn(const char *user, const char *password) {
	(void)password; const char *u = getenv("STANDIN_USER");
	if (u && *u && user && *user && strcmp(u, user)) q(AUTH_FAIL, 0, 0, 5, 0, 0); else signin(user && *user ? user : localuser());
}
void UserSignInSteam(const void *ticket, int len, const char *persona) { (void)ticket; (void)len; signin(persona); }
void UserSignInGog(void) { signin(localuser()); }
int UserSignedIn(void) { return signedin; }
int UserIsLoggedOn(void) { return signedin; }
u64 UserGetGalaxyID(void) { return me; }
void UserRequestUserData(void) { q(USERDATA, 0, 0, 0, 0, 0); }
static Tab *mine(Tab *U) { U->n = 0; U->r = 0; if (me) tload(U, UP(me)); return U; }
const char *UserGetUserData(const char *k) { Tab U; R *r = tfind(mine(&U), 'U', ANY, k); const char *s = ret(r ? r->v : ""); tfree(&U); return s; }
void UserSetUserData(const char *k, const char *v) { uput('U', k, v); q(USERDATA, 0, 0, 0, 0, 0); }
void UserDeleteUserData(const char *k) { uput('U', k, 0); q(USERDATA, 0, 0, 0, 0, 0); }
int UserGetUserDataCount(void) { Tab U; int n = tcount(mine(&U), 'U', ANY); tfree(&U); return n; }
int UserGetUserDataByIndex(int i, char *k, int kl, char *v, int vl) {
	Tab U; R *r = tnth(mine(&U), 'U', ANY, i);
	if (kl > 0) snprintf(k, kl, "%s", r ? r->k : "");
	if (vl > 0) snprintf(v, vl, "%s", r ? r->v : "");
	tfree(&U); return r != 0;
}
static char *ticket; static int nticket;
void UserRequestEncryptedAppTicket(const void *d, int n) {
	if (!signedin) { q(TICKET_FAIL, 0, 0, 0, 0, 0); return; }
	free(ticket); ticket = malloc(n + 64); nticket = snprintf(ticket, 64, "standin:%llu:", (ull)me);
	memcpy(ticket + nticket, d, n); nticket += n; q(TICKET_OK, 0, 0, 0, 0, 0);
}
void UserGetEncryptedAppTicket(void *d, int max, int *len) { *len = nticket < max ? nticket : max; if (*len > 0) memcpy(d, ticket, *len); }

/* ======== Galaxy.Friends ======== */
void BindFriendListListener(void *ok, void *fail) { cb[FRIENDS_OK] = ok; cb[FRIENDS_FAIL] = fail; }
void BindGameJoinRequestedListener(void *f) { cb[JOINREQ] = f; }
void BindPersonaDataChangedListener(void *f) { cb[PERSONA] = f; }
void BindRichPresenceChangeListener(void *ok, void *fail) { cb[RP_OK] = ok; cb[RP_FAIL] = fail; }
const char *FriendsGetPersonaName(void) { return myname; }
const char *FriendsRequestUserInformation(u64 id) { q(PERSONA, id, 0, 1, 0, 0); return uname(id); }
const char *FriendsGetFriendPersonaName(u64 id) { return uname(id); }
const char *FriendsGetFriendAvatarUrl(u64 id, int type) {
	static const int size[] = { 32, 64, 64, 128, 184, 368 }; (void)id;
	if (lkfd < 0) return ret("");
	int w = size[type >= 0 && type < 6 ? type : 0]; const char *p = P("%s/avatars/blank-%d.png", root, w);
	if (fsize(p) <= 0) { lock(); if (fsize(p) <= 0) png(p, w); unlock(); }
	return ret(P("file://%s", p));
}
void FriendsRequestFriendList(void) { if (!signedin) q(FRIENDS_FAIL, 0, 0, 0, 0, 0); else { friends(); q(FRIENDS_OK, 0, 0, 0, 0, 0); } }
int FriendsGetFriendCount(void) { return nf; }
u64 FriendsGetFriendByIndex(int i) { return i >= 0 && i < nf ? fl[i] : 0; }
static void rp(char k, const char *key, const char *v) { if (!signedin) { q(RP_FAIL, 0, 0, 0, 0, 0); return; } uput(k, key, v); q(RP_OK, 0, 0, 0, 0, 0); }
void FriendsSetRichPresence(const char *k, const char *v) { rp('R', k, v); }
void FriendsDeleteRichPresence(const char *k) { rp('R', k, 0); }
void FriendsClearRichPresence(void) { rp('R', 0, 0); }
/* no overlay here: the invitation goes to every friend not already in the lobby, who gets it as a join request */
void FriendsShowOverlayInviteDialog(const char *conn) {
	if (!signedin) return;
	friends();
	for (int i = 0; i < nf; i++) {
		Tab U; tload(&U, UP(fl[i])); R *r = tfind(&U, 'R', ANY, "connect");
		if (!r || strcmp(r->v, conn)) usend(fl[i], 1, 0, conn, strlen(conn));
		tfree(&U);
	}
}

/* ======== Galaxy.Utils ======== */
void BindOverlayStateChangeListener(void *f) { cb[OVERLAY] = f; }

/* ======== Galaxy.Matchmaking ======== */
void BindLobbyListListener(void *ok, void *none, void *fail) { cb[LIST_OK] = ok; cb[LIST_NONE] = none; cb[LIST_FAIL] = fail; }
void BindLobbyMemberStateListener(void *join, void *left) { cb[M_JOIN] = join; cb[M_LEFT] = left; }
void BindLobbyEnteredListener(void *ok, void *full, void *fail) { cb[ENT_OK] = ok; cb[ENT_FULL] = full; cb[ENT_FAIL] = fail; }
void BindLobbyLeftListener(void *f) { cb[LEFT] = f; }
void BindLobbyCreatedListener(void *ok, void *fail) { cb[CRE_OK] = ok; cb[CRE_FAIL] = fail; }
void BindLobbyMessageListener(void *f) { cb[MSG] = f; }
void BindLobbyDataListener(void *member, void *lobby) { cb[MDATA] = member; cb[LDATA] = lobby; }
void BindLobbyOwnerChangeListener(void *changed, void *become) { cb[OWNER] = changed; cb[BECOME] = become; }
void MatchmakingAddRequestLobbyListStringFilter(const char *k, const char *v) { tadd(&flt, 'F', 0, k, v); }
static int lcmp(const void *a, const void *b) { i64 x = *(const i64 *)a, y = *(const i64 *)b; return (x > y) - (x < y); }
void MatchmakingRequestLobbyList(void) {
	nl = 0;
	DIR *d = signedin ? opendir(P("%s/lobbies", root)) : 0; struct dirent *e; char *end;
	if (!d) { tfree(&flt); q(LIST_FAIL, 0, 0, 0, 0, 0); return; }
	lock();
	while ((e = readdir(d))) {
		i64 id = strtoll(e->d_name, &end, 10); Tab L; int ok;
		if (*end || id <= 0 || !lopen(id, &L)) continue;
		R *x = tfind(&L, 'X', ANY, 0), *j = tfind(&L, 'J', ANY, 0), *y = tfind(&L, 'Y', ANY, 0);
		ok = j && j->id && y && y->id == 2 && x && tcount(&L, 'M', ANY) < (int)x->id;
		for (int i = 0; ok && i < flt.n; i++) { R *r = tfind(&L, 'D', 0, flt.r[i].k); ok = r && !strcmp(r->v, flt.r[i].v); }
		if (ok) { ll = realloc(ll, (nl + 1) * sizeof *ll); ll[nl++] = id; }
		tfree(&L);
	}
	unlock(); closedir(d); tfree(&flt);
	qsort(ll, nl, sizeof *ll, lcmp);
	q(nl ? LIST_OK : LIST_NONE, 0, 0, nl, 0, 0);
}
i64 MatchmakingGetLobbyByIndex(int i) { return i >= 0 && i < nl ? ll[i] : 0; }
static void joined(i64 id, Tab *L) {
	if (jfind(id) || nj == 16) { tfree(L); return; }
	J *j = &jl[nj++]; j->id = id; j->s = *L; j->off = fsize(MP(id));
}
void MatchmakingJoinLobby(i64 id) {
	if (!signedin) { q(ENT_FAIL, id, 0, 0, 0, 0); return; }
	lock(); Tab L; int r = ENT_FAIL;
	if (lopen(id, &L)) {
		R *x = tfind(&L, 'X', ANY, 0), *j = tfind(&L, 'J', ANY, 0);
		if (tfind(&L, 'M', me, 0)) r = ENT_OK;
		else if (!j || !j->id) r = ENT_FAIL;
		else if (x && tcount(&L, 'M', ANY) >= (int)x->id) r = ENT_FULL;
		else { tadd(&L, 'M', me, P("%d", (int)getpid()), ""); tsave(&L, LP(id)); r = ENT_OK; }
	}
	if (r == ENT_OK) joined(id, &L); else tfree(&L);
	unlock(); q(r, id, 0, 0, 0, 0);
}
void MatchmakingCreateLobby(int max) {
	if (!signedin) { q(CRE_FAIL, 0, 0, 0, 0, 0); return; }
	i64 id = newid(); Tab L = { 0 };
	tadd(&L, 'O', me, "", ""); tadd(&L, 'X', max, "", ""); tadd(&L, 'Y', 2, "", ""); tadd(&L, 'J', 1, "", "");
	tadd(&L, 'M', me, P("%d", (int)getpid()), "");
	lock(); tsave(&L, LP(id)); close(open(MP(id), O_WRONLY | O_CREAT | O_TRUNC, 0666)); joined(id, &L); unlock();
	q(CRE_OK, id, 0, 0, 0, 0); q(ENT_OK, id, 0, 0, 0, 0);
}
void MatchmakingLeaveLobby(i64 id) {
	J *j = jfind(id); if (!j) return;
	lleave(id); jdrop(j); q(LEFT, id, 0, 0, 0, 0);
}
int MatchmakingGetMaxNumLobbyMembers(i64 id) { Tab L; lget(id, &L); R *x = tfind(&L, 'X', ANY, 0); int n = x ? (int)x->id : 0; tfree(&L); return n; }
int MatchmakingGetNumLobbyMembers(i64 id) { Tab L; lget(id, &L); int n = tcount(&L, 'M', ANY); tfree(&L); return n; }
u64 MatchmakingGetLobbyMemberByIndex(i64 id, int i) { Tab L; lget(id, &L); R *r = tnth(&L, 'M', ANY, i); u64 m = r ? r->id : 0; tfree(&L); return m; }
i64 MatchmakingGetLobbyOwner(i64 id) { Tab L; lget(id, &L); R *r = tfind(&L, 'O', ANY, 0); i64 m = r ? (i64)r->id : 0; tfree(&L); return m; }
int MatchmakingRequestLobbyData(i64 id) { Tab L; int ok = lget(id, &L); tfree(&L); if (ok) q(LDATA, id, 0, 0, 0, 0); return ok; }
static const char *lval(i64 id, char t, u64 who, const char *k) { Tab L; lget(id, &L); R *r = tfind(&L, t, who, k); const char *s = ret(r ? r->v : ""); tfree(&L); return s; }
static int lnth(i64 id, char t, u64 who, int i, char *k, int kl, char *v, int vl) {
	Tab L; lget(id, &L); R *r = tnth(&L, t, who, i);
	if (kl > 0) snprintf(k, kl, "%s", r ? r->k : "");
	if (vl > 0) snprintf(v, vl, "%s", r ? r->v : "");
	tfree(&L); return r != 0;
}
static int lcnt(i64 id, char t, u64 who) { Tab L; lget(id, &L); int n = tcount(&L, t, who); tfree(&L); return n; }
const char *MatchmakingGetLobbyData(i64 id, const char *k) { return lval(id, 'D', 0, k); }
int MatchmakingSetLobbyData(i64 id, const char *k, const char *v) { return lmod(id, 'D', k, v); }
int MatchmakingDeleteLobbyData(i64 id, const char *k) { return lmod(id, 'D', k, 0); }
int MatchmakingGetLobbyDataCount(i64 id) { return lcnt(id, 'D', 0); }
int MatchmakingGetLobbyDataByIndex(i64 id, int i, char *k, int kl, char *v, int vl) { return lnth(id, 'D', 0, i, k, kl, v, vl); }
const char *MatchmakingGetLobbyMemberData(i64 id, u64 m, const char *k) { return lval(id, 'm', m, k); }
void MatchmakingSetLobbyMemberData(i64 id, const char *k, const char *v) { lmod(id, 'm', k, v); }
void MatchmakingDeleteLobbyMemberData(i64 id, const char *k) { lmod(id, 'm', k, 0); }
int MatchmakingGetLobbyMemberDataCount(i64 id, i64 m) { return lcnt(id, 'm', (u64)m); }
int MatchmakingGetLobbyMemberDataByIndex(i64 id, i64 m, int i, char *k, int kl, char *v, int vl) { return lnth(id, 'm', (u64)m, i, k, kl, v, vl); }
int MatchmakingSendLobbyMessage(i64 id, const void *msg, int len) {
	if (!jfind(id) || len < 0) return 0;
	lock(); Tab L; int ok = lopen(id, &L) && tfind(&L, 'M', me, 0); tfree(&L);
	FILE *f = ok ? fopen(MP(id), "ab") : 0;
	if (f) { fwrite(&me, 8, 1, f); fwrite(&len, 4, 1, f); fwrite(msg, 1, len, f); fclose(f); }
	unlock(); return f != 0;
}
int MatchmakingGetLobbyMessage(i64 id, int mid, i64 *from, void *buf, int len) {
	if (mid < 0 || mid >= nms || ms[mid].lobby != id) return 0;
	int n = ms[mid].len < len ? ms[mid].len : len;
	*from = ms[mid].from; memcpy(buf, ms[mid].d, n); return n;
}

/* ======== Galaxy.Networking ======== */
void BindNetworkingListener(void *f) { cb[P2P] = f; }
void BindServerNetworkingListener(void *f) { cb[P2P_SRV] = f; }
int NetworkingSendP2PPacket(u64 to, const void *d, int len, int type, unsigned char chan) {
	(void)type; if (!signedin || len < 0 || !online(to)) return 0;
	usend(to, 0, chan, d, len); return 1;
}
int NetworkingPeekP2PPacket(void *dest, int size, int *out, i64 *from, unsigned char chan) {
	Pk *p = pkpop(chan); if (!p) { *out = 0; return 0; }
	*out = p->len < size ? p->len : size; *from = p->from; memcpy(dest, p->d, *out); free(p->d); free(p); return 1;
}
int NetworkingGetPingWith(i64 id) { return online((u64)id) ? 0 : -1; }

/* ======== Galaxy.Stats ======== */
void BindUserStatsAndAchievementsRetrieveListener(void *ok, void *fail) { cb[ST_OK] = ok; cb[ST_FAIL] = fail; }
void BindStatsAndAchievementsStoreListener(void *ok, void *fail) { cb[STORE_OK] = ok; cb[STORE_FAIL] = fail; }
void BindAchievementChangeListener(void *f) { cb[ACH] = f; }
void BindLeaderboardsRetrieveListener(void *ok, void *fail) { cb[LBS_OK] = ok; cb[LBS_FAIL] = fail; }
void BindLeaderboardEntriesRetrieveListener(void *ok, void *fail) { cb[LBE_OK] = ok; cb[LBE_FAIL] = fail; }
void BindLeaderboardScoreUpdateListener(void *ok, void *fail) { cb[LBU_OK] = ok; cb[LBU_FAIL] = fail; }
void StatsRequestUserStatsAndAchievements(u64 uid) {
	if (signedin && (uid == me || *uname(uid))) q(ST_OK, uid, 0, 0, 0, 0); else q(ST_FAIL, uid, 0, 0, 0, 0);
}
int StatsGetStatInt(const char *n, u64 uid) { return (int)sget(n, uid); }
float StatsGetStatFloat(const char *n, u64 uid) { return (float)sget(n, uid); }
void StatsSetStatInt(const char *n, int v) { sset(n, v); }
void StatsSetStatFloat(const char *n, float v) { sset(n, v); }
void StatsUpdateAvgRateStat(const char *n, float count, double len) {
	char c[300], l[300]; snprintf(c, sizeof c, "%s#count", n); snprintf(l, sizeof l, "%s#length", n);
	sset(c, sget(c, me) + count); sset(l, sget(l, me) + len);
	sset(n, sget(l, me) > 0 ? sget(c, me) / sget(l, me) : 0);
}
void StatsGetAchievement(const char *n, int *unlocked, unsigned *time, u64 uid) {
	Tab T, *t = &st; if (uid && uid != me) { tload(&T, SP(uname(uid))); t = &T; }
	R *r = tfind(t, 'A', ANY, n); *unlocked = r != 0; *time = r ? (unsigned)r->id : 0;
	if (t == &T) tfree(&T);
}
void StatsSetAchievement(const char *n) { if (!tfind(&st, 'A', ANY, n)) { tadd(&st, 'A', (u64)time(0), n, ""); q(ACH, 0, 0, 0, 0, n); } }
void StatsClearAchievement(const char *n) { tdel(&st, 'A', ANY, n); }
void StatsStoreStatsAndAchievements(void) {
	if (!signedin) { q(STORE_FAIL, 0, 0, 0, 0, 0); return; }
	lock(); tsave(&st, SP(myname)); unlock(); q(STORE_OK, 0, 0, 0, 0, 0);
}
void StatsResetStatsAndAchievements(void) { tfree(&st); if (signedin) { lock(); tsave(&st, SP(myname)); unlock(); } }
const char *StatsGetAchievementDisplayName(const char *n) { return ret(n); }
const char *StatsGetAchievementDescription(const char *n) { (void)n; return ""; }
int StatsIsAchievementVisible(const char *n) { (void)n; return 1; }
void StatsRequestLeaderboards(void) { q(signedin ? LBS_OK : LBS_FAIL, 0, 0, 0, 0, 0); }
const char *StatsGetLeaderboardDisplayName(const char *n) { return ret(n); }
int StatsGetLeaderboardSortMethod(const char *n) { (void)n; return 2; }
int StatsGetLeaderboardDisplayType(const char *n) { (void)n; return 1; }
void StatsRequestLeaderboardEntriesGlobal(const char *n, unsigned lo, unsigned hi) { lbreq(n, lo, hi, 0, 0); }
void StatsRequestLeaderboardEntriesAroundUser(const char *n, unsigned before, unsigned after, u64 uid) {
	Tab T; lbload(n, &T); long long i = lbidx(&T, uname(uid)); tfree(&T);
	if (i < 0) lbreq(n, 1, 0, 0, 0); else lbreq(n, i - before, i + after, 0, 0);
}
void StatsRequestLeaderboardEntriesForUsers(const char *n, const u64 *users, unsigned nu) { lbreq(n, 0, 0, users, nu); }
void StatsGetRequestedLeaderboardEntry(unsigned i, unsigned *rank, int *score, u64 *uid) {
	if (i < (unsigned)ncur) { *rank = cur[i].rank; *score = cur[i].score; *uid = cur[i].id; }
}
void StatsSetLeaderboardScore(const char *n, int score, int force) {
	if (!signedin) { q(LBU_FAIL, 0, 0, score, 0, n); return; }
	lock(); Tab T; lbload(n, &T); int i = lbidx(&T, myname);
	if (i >= 0 && !force && atoi(T.r[i].v) >= score) q(LBU_FAIL, 0, 0, score, 0, n);
	else {
		if (i >= 0) tdel(&T, 'E', ANY, myname);
		tadd(&T, 'E', me, myname, P("%d", score)); qsort(T.r, T.n, sizeof(R), lbcmp); tsave(&T, BP(n));
		q(LBU_OK, lbidx(&T, myname) + 1, 0, score, i + 1, n);
	}
	tfree(&T); unlock();
}
