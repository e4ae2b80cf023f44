/* Stand-in for lnssversion.dll, whose IsLatestProductBuildInstalled asks the vendor's build server for the newest
   build. Here the installed and the published build numbers are read from builds.txt in the working folder:
   "installed <number>" and "published <number>". Returns 3 when a newer build is published, 0 when the installed
   one is the newest, -1 when the file cannot be read. */
#include <stdio.h>

int IsLatestProductBuildInstalled(void)
{
    int installed, published;
    FILE *file = fopen("builds.txt", "r");
    if (file == NULL)
        return -1;
    int read = fscanf(file, " installed %d published %d", &installed, &published);
    fclose(file);
    if (read != 2)
        return -1;
    return published > installed ? 3 : 0;
}
