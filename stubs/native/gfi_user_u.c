/* Stand-in for gfi_user_u.dll, whose SSPLogonUser checks Windows credentials (a sign-in service, not rebuilt here).
   It accepts the accounts listed in accounts.txt in the working folder, one "domain\user password" a line.
   Strings arrive as UTF-16; the result is a 4-byte bool. */
#include <stdio.h>
#include <string.h>
#include <stdint.h>

static void to_utf8(const uint16_t *text, char *out, size_t size)
{
    size_t n = 0;
    for (; text != NULL && *text != 0 && n + 4 < size; text++)
    {
        uint16_t c = *text;
        if (c < 0x80)
            out[n++] = (char)c;
        else if (c < 0x800)
        {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

int SSPLogonUser(const uint16_t *domain, const uint16_t *user, const uint16_t *password)
{
    char d[256], u[256], p[256], wanted[800], line[800];
    to_utf8(domain, d, sizeof d);
    to_utf8(user, u, sizeof u);
    to_utf8(password, p, sizeof p);
    snprintf(wanted, sizeof wanted, "%s\\%s %s", d, u, p);

    int accepted = 0;
    FILE *file = fopen("accounts.txt", "r");
    if (file == NULL)
        return 0;
    while (!accepted && fgets(line, sizeof line, file) != NULL)
    {
        line[strcspn(line, "\r\n")] = 0;
        accepted = strcmp(line, wanted) == 0;
    }
    fclose(file);
    return accepted;
}
