/* Stand-in for pe2.dll, the library that PE2Test checks: a user's own pe2.dll takes its place.
   Built by src/PE2Test.csproj with gcc as a shared object named pe2.dll, which Mono loads. */

/* The value of a string of 1 to 8 characters '0' and '1', else -1. */
int binStringToDecimal(const char *binString)
{
    int value = 0;
    int length = 0;
    for (; binString[length] != '\0'; length++)
    {
        char c = binString[length];
        if (length == 8 || (c != '0' && c != '1'))
            return -1;
        value = value * 2 + (c - '0');
    }
    return length == 0 ? -1 : value;
}

/* The value of a string of 1 to 4 characters 0-9 and A-F, else -1. */
int hexStringToDecimal(const char *hexString)
{
    int value = 0;
    int length = 0;
    for (; hexString[length] != '\0'; length++)
    {
        char c = hexString[length];
        int digit;
        if (c >= '0' && c <= '9')
            digit = c - '0';
        else if (c >= 'A' && c <= 'F')
            digit = c - 'A' + 10;
        else
            return -1;
        if (length == 4)
            return -1;
        value = value * 16 + digit;
    }
    return length == 0 ? -1 : value;
}
