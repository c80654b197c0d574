/* Stand-in of the licence library that FlexAppProgram loads as "FlexDll.dll".
   It always refuses: CheckOut returns non-zero with a refusal text. Nothing grants a licence.
   Build: gcc -shared -fPIC -o libFlexDll.so FlexDll.c (Mono finds libFlexDll.so for FlexDll.dll). */
#include <stdio.h>

int Initialize(void) { return 0; }

int CheckOut(const char *featureName, char *outMsg)
{
    /* The caller's buffer holds 200 characters. */
    snprintf(outMsg, 200, "No license could be checked out for feature %s (-5).", featureName ? featureName : "");
    return -5;
}

int CheckIn(const char *featureName) { (void)featureName; return 0; }

int CleanUp(void) { return 0; }
