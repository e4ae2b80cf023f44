/* Stand-in for proxychecks.exe, the product's proxy settings tool. It only records the arguments it was started
   with as a line in proxychecks.log in the working folder. */
#include <stdio.h>

int main(int argc, char **argv)
{
    FILE *file = fopen("proxychecks.log", "a");
    if (file == NULL)
        return 1;
    fprintf(file, "proxychecks started with:");
    for (int i = 1; i < argc; i++)
        fprintf(file, " %s", argv[i]);
    fprintf(file, "\n");
    fclose(file);
    return 0;
}
