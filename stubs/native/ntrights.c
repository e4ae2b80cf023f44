/* Stand-in for ntrights.dll, whose EnableUserRight grants a Windows account right. Here the grant is recorded as a
   line in rights.txt in the working folder. Returns 0 on success, 1 when it cannot be recorded. */
#include <stdio.h>
#include <stdint.h>

static void write_utf16(FILE *file, const uint16_t *text)
{
    for (; text != NULL && *text != 0; text++)
        fputc(*text < 0x80 ? (char)*text : '?', file);
}

int EnableUserRight(const uint16_t *user, const uint16_t *domain, const uint16_t *computer, const uint16_t *right, int enable)
{
    FILE *file = fopen("rights.txt", "a");
    if (file == NULL)
        return 1;
    write_utf16(file, computer);
    fputc(' ', file);
    write_utf16(file, domain);
    fputc('\\', file);
    write_utf16(file, user);
    fputc(' ', file);
    write_utf16(file, right);
    fprintf(file, " %s\n", enable ? "granted" : "revoked");
    fclose(file);
    return 0;
}
