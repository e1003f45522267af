/* Stand-in for the volume functions of kernel32.dll and setupapi.dll that the program calls
   (Utility/FileUtil.cs, Music/File/ManagedPathContext.cs), for the drives DriveInfo.cs presents:
   the "X:" entries of $ZALNODOR_DRIVES, else ~/.zalnodor/drives.
   - QueryDosDeviceW("X:") names a volume device for an attached drive (so it is not a subst or
     network drive) and fails for any other name.
   - GetVolumeInformationW("X:\") gives the drive a FAT32 volume with a serial that stays the same
     for the same folder and the folder's name as label.
   - FindFirstFileW(path) describes one file or folder, with the 8.3 name Windows would give it
     (empty when the name already is one), for FileUtil.ToShortPathName.
   - SetupDi*: no disk is on a USB bus (the drives are removable already).
   Strings are UTF-16 as the callers marshal them; errors are left in errno for SetLastError. */
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef unsigned short WCHAR;
typedef struct { unsigned int lo, hi; } FILETIME;
typedef struct {
	unsigned int dwFileAttributes;
	FILETIME ftCreationTime, ftLastAccessTime, ftLastWriteTime;
	unsigned int nFileSizeHigh, nFileSizeLow, dwReserved0, dwReserved1;
	WCHAR cFileName[260];
	WCHAR cAlternateFileName[14];
} WIN32_FIND_DATAW;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_NO_MORE_ITEMS 259

static void to_utf8(const WCHAR *w, char *out, size_t cap)
{
	size_t n = 0;
	for (; w && *w && n + 4 < cap; w++) {
		unsigned int c = *w;
		if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
		if (c < 0x80) out[n++] = c;
		else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
		else { out[n++] = 0xF0 | c >> 18; out[n++] = 0x80 | (c >> 12 & 0x3F); out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
	}
	out[n] = 0;
}

static void to_utf16(const char *s, WCHAR *out, size_t cap)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t n = 0;
	while (*p && n + 2 < cap) {
		unsigned int c = *p++;
		if (c >= 0xF0) { c = (c & 7) << 18; c |= (*p++ & 0x3F) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
		else if (c >= 0xE0) { c = (c & 15) << 12; c |= (*p++ & 0x3F) << 6; c |= *p++ & 0x3F; }
		else if (c >= 0xC0) { c = (c & 31) << 6; c |= *p++ & 0x3F; }
		if (c >= 0x10000) { c -= 0x10000; out[n++] = 0xD800 + (c >> 10); out[n++] = 0xDC00 + (c & 0x3FF); }
		else out[n++] = c;
	}
	out[n] = 0;
}

/* The folder of drive `letter` if it is attached, else NULL. */
static const char *drive_folder(int letter, char *buf, size_t cap)
{
	const char *dir = getenv("ZALNODOR_DRIVES");
	struct stat st;
	int i;
	for (i = 0; i < 2; i++) {
		int l = i ? tolower(letter) : toupper(letter);
		if (dir && *dir) snprintf(buf, cap, "%s/%c:", dir, l);
		else snprintf(buf, cap, "%s/.zalnodor/drives/%c:", getenv("HOME") ? getenv("HOME") : "", l);
		if (stat(buf, &st) == 0 && S_ISDIR(st.st_mode)) return buf;
	}
	return NULL;
}

/* The letter of "X:", "X:\" or "X:/", else 0. */
static int root_letter(const char *s)
{
	if (isalpha((unsigned char)s[0]) && s[1] == ':' && (!s[2] || ((s[2] == '\\' || s[2] == '/') && !s[3])))
		return toupper((unsigned char)s[0]);
	return 0;
}

unsigned int QueryDosDeviceW(const WCHAR *name, WCHAR *target, unsigned int max)
{
	char s[PATH_MAX], folder[PATH_MAX], dev[64];
	int letter;
	to_utf8(name, s, sizeof s);
	letter = isalpha((unsigned char)s[0]) && s[1] == ':' && !s[2] ? toupper((unsigned char)s[0]) : 0;
	if (!letter || !drive_folder(letter, folder, sizeof folder)) {
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	snprintf(dev, sizeof dev, "\\Device\\HarddiskVolume%d", 64 + letter - 'A');
	if (max < strlen(dev) + 2) {
		errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
		return 0;
	}
	to_utf16(dev, target, max);
	target[strlen(dev) + 1] = 0;
	return strlen(dev) + 2;
}

int GetVolumeInformationW(const WCHAR *root, WCHAR *label, unsigned int labelSize, unsigned int *serial,
	unsigned int *maxComponent, unsigned int *flags, WCHAR *fsName, unsigned int fsNameSize)
{
	char s[PATH_MAX], folder[PATH_MAX], real[PATH_MAX], name[12];
	const char *base;
	const unsigned char *p;
	unsigned int hash = 2166136261u;
	int letter, i;
	to_utf8(root, s, sizeof s);
	letter = root_letter(s);
	if (!letter || !drive_folder(letter, folder, sizeof folder) || !realpath(folder, real)) {
		errno = ERROR_PATH_NOT_FOUND;
		return 0;
	}
	for (p = (const unsigned char *)real; *p; p++)
		hash = (hash ^ *p) * 16777619u;
	base = strrchr(real, '/') ? strrchr(real, '/') + 1 : real;
	for (i = 0; i < 11 && base[i]; i++)
		name[i] = (unsigned char)base[i] < 0x80 ? toupper((unsigned char)base[i]) : '_';
	name[i] = 0;
	if (label && labelSize) to_utf16(name, label, labelSize);
	if (serial) *serial = hash;
	if (maxComponent) *maxComponent = 255;
	if (flags) *flags = 0x2 | 0x4; /* FILE_CASE_PRESERVED_NAMES | FILE_UNICODE_ON_DISK */
	if (fsName && fsNameSize) to_utf16("FAT32", fsName, fsNameSize);
	return 1;
}

static int valid83_char(int c)
{
	return isalnum(c) || (c && strchr("$%'-_@~`!(){}^#&", c));
}

/* Whether name already is an 8.3 name (in any case). */
static int is83(const char *name)
{
	const char *dot = strchr(name, '.');
	size_t baseLen = dot ? (size_t)(dot - name) : strlen(name);
	const char *p;
	if (!strcmp(name, ".") || !strcmp(name, "..")) return 1;
	if (baseLen < 1 || baseLen > 8 || (dot && (strchr(dot + 1, '.') || strlen(dot + 1) > 3))) return 0;
	for (p = name; *p; p++)
		if (p != dot && !valid83_char((unsigned char)*p)) return 0;
	return 1;
}

/* Base (up to 6 characters) and extension (up to 3) of the 8.3 name made from name. */
static void basis(const char *name, char *base, char *ext)
{
	const char *dot = strrchr(name, '.');
	const unsigned char *p;
	int n = 0;
	if (dot == name) dot = NULL;
	for (p = (const unsigned char *)name; *p && (!dot || p < (const unsigned char *)dot) && n < 6; p++) {
		if (*p == ' ' || *p == '.') continue;
		if (*p >= 0x80) { while ((p[1] & 0xC0) == 0x80) p++; base[n++] = '_'; }
		else base[n++] = valid83_char(*p) ? toupper(*p) : '_';
	}
	base[n] = 0;
	n = 0;
	if (dot)
		for (p = (const unsigned char *)dot + 1; *p && n < 3; p++) {
			if (*p == ' ') continue;
			if (*p >= 0x80) { while ((p[1] & 0xC0) == 0x80) p++; ext[n++] = '_'; }
			else ext[n++] = valid83_char(*p) ? toupper(*p) : '_';
		}
	ext[n] = 0;
}

/* BASE~N.EXT, N counting the names in the same folder before this one that share its basis. */
static void alias(const char *dir, const char *name, char *out)
{
	char base[8], ext[4], b2[8], e2[4], num[12];
	int n = 1;
	DIR *d = opendir(dir);
	struct dirent *e;
	basis(name, base, ext);
	if (d) {
		while ((e = readdir(d)) != NULL) {
			if (is83(e->d_name) || strcmp(e->d_name, name) >= 0) continue;
			basis(e->d_name, b2, e2);
			if (!strcmp(base, b2) && !strcmp(ext, e2)) n++;
		}
		closedir(d);
	}
	snprintf(num, sizeof num, "~%d", n);
	if (strlen(base) + strlen(num) > 8) base[8 - strlen(num)] = 0;
	sprintf(out, "%s%s%s%s", base, num, *ext ? "." : "", ext);
}

static FILETIME filetime(time_t t)
{
	unsigned long long v = ((unsigned long long)t + 11644473600ULL) * 10000000ULL;
	FILETIME f;
	f.lo = (unsigned int)v;
	f.hi = (unsigned int)(v >> 32);
	return f;
}

void *FindFirstFileW(const WCHAR *path, WIN32_FIND_DATAW *data)
{
	char s[PATH_MAX], dir[PATH_MAX], short_name[16];
	const char *name;
	char *p;
	struct stat st;
	to_utf8(path, s, sizeof s);
	for (p = s; *p; p++)
		if (*p == '\\') *p = '/';
	while (strlen(s) > 1 && s[strlen(s) - 1] == '/')
		s[strlen(s) - 1] = 0;
	if (stat(s, &st) != 0) {
		errno = ERROR_FILE_NOT_FOUND;
		return (void *)-1;
	}
	memset(data, 0, sizeof *data);
	data->dwFileAttributes = S_ISDIR(st.st_mode) ? 0x10 : 0x20;
	data->ftCreationTime = filetime(st.st_ctime);
	data->ftLastAccessTime = filetime(st.st_atime);
	data->ftLastWriteTime = filetime(st.st_mtime);
	data->nFileSizeHigh = (unsigned int)((unsigned long long)st.st_size >> 32);
	data->nFileSizeLow = (unsigned int)st.st_size;
	name = strrchr(s, '/') ? strrchr(s, '/') + 1 : s;
	to_utf16(name, data->cFileName, 260);
	if (!is83(name)) {
		snprintf(dir, sizeof dir, "%.*s", (int)(name - s), s);
		alias(*dir ? dir : ".", name, short_name);
		to_utf16(short_name, data->cAlternateFileName, 14);
	}
	return (void *)1;
}

int FindClose(void *handle)
{
	return 1;
}

void *SetupDiGetClassDevs(void *classGuid, const WCHAR *enumerator, void *hwndParent, int flags)
{
	return (void *)1;
}

int SetupDiEnumDeviceInterfaces(void *deviceInfoSet, void *deviceInfoData, void *interfaceClassGuid, unsigned int memberIndex, void *deviceInterfaceData)
{
	errno = ERROR_NO_MORE_ITEMS;
	return 0;
}

int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
	return 1;
}
