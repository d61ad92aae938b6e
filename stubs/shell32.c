/*
 * Stand-in for shell32.dll under Linux, built as libshell32.so: Linux programs carry no icon
 * resources, so ExtractIcon finds none and returns no handle.
 */
void *ExtractIcon(void *hInst, const char *exeFileName, unsigned int iconIndex) {
    return 0;
}
