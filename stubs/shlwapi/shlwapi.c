/*
 * Stand-in for StrCmpLogicalW of the Windows shell library shlwapi.dll, which exists only on
 * Windows. Mono loads this file as libshlwapi.so for [DllImport("shlwapi.dll")].
 * It compares two UTF-16 strings without regard to case, taking each run of digits as a number,
 * so "img2" sorts before "img10".
 */
#include <stdint.h>
#include <stddef.h>

typedef uint16_t wchar16;

static wchar16 fold(wchar16 c)
{
	if (c >= 'A' && c <= 'Z')
		return (wchar16)(c - 'A' + 'a');
	return c;
}

static int is_digit(wchar16 c)
{
	return c >= '0' && c <= '9';
}

int StrCmpLogicalW(const wchar16 *a, const wchar16 *b)
{
	if (a == NULL || b == NULL)
		return a == b ? 0 : (a == NULL ? -1 : 1);
	while (*a && *b)
	{
		if (is_digit(*a) && is_digit(*b))
		{
			const wchar16 *ea, *eb;
			size_t la, lb, i;
			while (*a == '0')
				a++;
			while (*b == '0')
				b++;
			for (ea = a; is_digit(*ea); ea++)
				;
			for (eb = b; is_digit(*eb); eb++)
				;
			la = (size_t)(ea - a);
			lb = (size_t)(eb - b);
			if (la != lb)
				return la < lb ? -1 : 1;
			for (i = 0; i < la; i++)
				if (a[i] != b[i])
					return a[i] < b[i] ? -1 : 1;
			a = ea;
			b = eb;
			continue;
		}
		if (fold(*a) != fold(*b))
			return fold(*a) < fold(*b) ? -1 : 1;
		a++;
		b++;
	}
	if (*a)
		return 1;
	if (*b)
		return -1;
	return 0;
}
