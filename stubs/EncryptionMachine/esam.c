/*
 * Stand-in for the encryption machine that verifies a terminal's key-session messages: the USB card
 * reader library (MStationDll) and the networked machine's library (SocketApi), built from this one
 * file as libMStationDll.so and libSocketApi.so. It exports the seven functions ParseFunc declares.
 * Opening, closing and connecting answer 0. A verification answers 0 when its inputs are hex text of
 * the form and length the callers build, and the failure codes the callers name otherwise:
 * 1001 for a bad ESAM serial or message 4, 1002 for a bad message 2. It checks no cryptography.
 */
#include <string.h>
#include <ctype.h>

static int is_hex(const char *s, size_t len)
{
    size_t i;
    if (s == NULL || strlen(s) != len)
        return 0;
    for (i = 0; i < len; i++)
        if (!isxdigit((unsigned char)s[i]))
            return 0;
    return 1;
}

int MS_OpenPort(void) { return 0; }

int MS_ClosePort(void) { return 0; }

int ConnectDevice(const char *ip, const char *port, const char *ctime) { return 0; }

/* message 2 of a session recovery: version, session state, Eks2(R2) 16 B, R3 16 B, MAC2 4 B */
int SessionRecoveryVerify(const char *esam_no, const char *message2)
{
    if (!is_hex(esam_no, 16))
        return 1001;
    if (!is_hex(message2, 2 + 2 + 32 + 32 + 8))
        return 1002;
    return 0;
}

/* message 4 of a session negotiation: R3 16 B, MAC 4 B */
int SessionConsultVerify(const char *message4)
{
    return is_hex(message4, 32 + 8) ? 0 : 1001;
}

int Terminal_Formal_SessionConsultVerify(const char *message4)
{
    return SessionConsultVerify(message4);
}

int Terminal_Formal_SessionRecoveryVerify(const char *state, const char *esam_no, const char *message2)
{
    if (!is_hex(state, 2))
        return 1002;
    return SessionRecoveryVerify(esam_no, message2);
}
