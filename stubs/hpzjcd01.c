/*
 * Stand-in for the discovery library hpzjcd01 that RBacabodMarshaller imports: the SDI_* calls as
 * RBacabodMarshaller declares them. SDI_discoverMAC finds the device in the kernel's neighbour table
 * (/proc/net/arp, or the file in that format that HPZJCD01_NEIGHBOUR_TABLE names); its IPv4
 * addresses come from there, and it knows no IPv6 addresses.
 * Built by ToolboxProxy.csproj into libhpzjcd01.so beside the assemblies that load it.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The SDIERR values that RBacabodMarshaller's enum gives them. */
enum
{
    SDI_SUCCESS = 0,
    SDI_NETWORK_ERROR = 4,
    SDI_INVALID_INDEX = 5,
    SDI_NOT_ENOUGH_CHAR_SPACE = 17,
    SDI_NO_V6_ADDRESSES = 33
};

#define MAX_DEVICES 16
#define IP_SIZE 64

static char discovered[MAX_DEVICES][IP_SIZE];
static int numDiscovered;

int SDI_startup(unsigned char openFwApplicationException)
{
    numDiscovered = 0;
    return SDI_SUCCESS;
}

int SDI_shutdown(unsigned char closeFwApplicationException)
{
    numDiscovered = 0;
    return SDI_SUCCESS;
}

/* Compares a MAC as the table writes it (aa:bb:...) with one of bare hex digits, in any case. */
static int sameMac(const char *tableMac, const char *mac)
{
    for (; *tableMac != '\0'; tableMac++)
    {
        if (*tableMac == ':')
            continue;
        if (tolower((unsigned char)*tableMac) != tolower((unsigned char)*mac++))
            return 0;
    }
    return *mac == '\0';
}

int SDI_discoverMAC(const char *addr, const char *modelFilter, void *pDiscoveryCallback, void *pPrivateData)
{
    char line[256], ip[IP_SIZE], mac[IP_SIZE];
    const char *tablePath = getenv("HPZJCD01_NEIGHBOUR_TABLE");
    FILE *table = fopen(tablePath != NULL ? tablePath : "/proc/net/arp", "r");

    numDiscovered = 0;
    if (table == NULL)
        return SDI_NETWORK_ERROR;

    fgets(line, sizeof line, table); /* the header */
    while (fgets(line, sizeof line, table) != NULL && numDiscovered < MAX_DEVICES)
    {
        if (sscanf(line, "%63s %*s %*s %63s", ip, mac) == 2 && sameMac(mac, addr))
            strcpy(discovered[numDiscovered++], ip);
    }
    fclose(table);
    return SDI_SUCCESS;
}

int SDI_getNumDiscoveredDevices(int *numDevices)
{
    *numDevices = numDiscovered;
    return SDI_SUCCESS;
}

/* With a null or short buffer, only the size needed (with its terminating NUL) is given. */
int SDI_getIPAddress(int iDeviceIndex, char *addr, unsigned int bufSize, unsigned int *sizeCopied)
{
    if (iDeviceIndex < 0 || iDeviceIndex >= numDiscovered)
        return SDI_INVALID_INDEX;

    *sizeCopied = (unsigned int)strlen(discovered[iDeviceIndex]) + 1;
    if (addr == NULL || bufSize < *sizeCopied)
        return SDI_NOT_ENOUGH_CHAR_SPACE;

    strcpy(addr, discovered[iDeviceIndex]);
    return SDI_SUCCESS;
}

int SDI_getIPv6Addresses(int iDeviceIndex, char *addrList, unsigned int bufSize, unsigned int *numAddresses, unsigned int *numCopied)
{
    if (iDeviceIndex < 0 || iDeviceIndex >= numDiscovered)
        return SDI_INVALID_INDEX;

    *numAddresses = 0;
    *numCopied = 0;
    return SDI_NO_V6_ADDRESSES;
}
