/*
 * Stand-in for AxMRDLLWP.dll, the native messaging client: not the real client. There is no
 * messaging service behind it. login writes a blank placeholder at the QR file name and saves a
 * session file; restoreSession connects when that file exists; sendWP appends each message to a
 * record file beside the session file (<session>.sent) and answers with its running count.
 * The m-prefixed entries share one state with the plain ones.
 * Build: gcc -shared -fPIC -o stubs/AxMRDLLWP.dll stubs/AxMRDLLWP.c
 */
#include <ctype.h>
#include <stdio.h>

static char session[4096];
static int connected;
static char error[4200];
static char result[4200];

static void set_error(const char *what, const char *arg)
{
	snprintf(error, sizeof error, "%s%s", what, arg);
}

static int write_file(const char *path, const char *text)
{
	FILE *f = fopen(path, "w");

	if (!f || fputs(text, f) < 0 || fclose(f) != 0) {
		set_error("cannot write ", path);
		return 0;
	}
	return 1;
}

int restoreSession(const char *sessionPath)
{
	FILE *f = fopen(sessionPath, "r");

	if (!f) {
		set_error("no saved session at ", sessionPath);
		return 0;
	}
	fclose(f);
	snprintf(session, sizeof session, "%s", sessionPath);
	connected = 1;
	return 1;
}

int login(const char *qrFilename, const char *sessionPath)
{
	if (!write_file(qrFilename, "") || !write_file(sessionPath, qrFilename))
		return 0;
	return restoreSession(sessionPath);
}

int IsConnected(void)
{
	if (!connected)
		set_error("not connected", "");
	return connected;
}

const char *sendWP(int msgType, const char *mobileNo, const char *tmsg)
{
	char record[4200];
	const char *p = mobileNo;
	int count = 0, c;
	FILE *f;

	if (!IsConnected())
		return "";
	while (isdigit((unsigned char)*p))
		p++;
	if (!*mobileNo || *p) {
		set_error("invalid mobile number: ", mobileNo);
		return "";
	}
	snprintf(record, sizeof record, "%s.sent", session);
	f = fopen(record, "a+");
	if (!f) {
		set_error("cannot write ", record);
		return "";
	}
	fprintf(f, "%d\t%s\t%s\n", msgType, mobileNo, tmsg);
	rewind(f);
	while ((c = fgetc(f)) != EOF)
		count += c == '\n';
	fclose(f);
	snprintf(result, sizeof result, "sent message %d to %s", count, mobileNo);
	return result;
}

const char *GetError(void)
{
	return error;
}

void DisconnectWP(void)
{
	connected = 0;
}

void LogoutWP(void)
{
	connected = 0;
	remove(session);
}

/* Aliases, not calls: a call from here to login would bind to the C library's login(). */
int mrestoreSession(const char *sessionPath) __attribute__((alias("restoreSession")));
int mlogin(const char *qrFilename, const char *sessionPath) __attribute__((alias("login")));
const char *msendWP(int msgType, const char *mobileNo, const char *tmsg) __attribute__((alias("sendWP")));
int mIsConnected(void) __attribute__((alias("IsConnected")));
void mDisconnectWP(void) __attribute__((alias("DisconnectWP")));
void mLogoutWP(void) __attribute__((alias("LogoutWP")));
