/* Stand-in for the Windows save dialog (Comdlg32.dll GetSaveFileName) and user32.dll GetActiveWindow, which
 * MeshCombineTest calls through DllImport. There is no dialog on this host: the stand-in answers as a user who
 * presses Save at once, with the file "model.<defExt>" in the dialog's initial folder, written into the caller's
 * buffer as the real dialog writes it. The build compiles this file into Comdlg32.dll.so and user32.dll.so next
 * to Game.dll, the names .NET's DllImport probing tries for "Comdlg32.dll" and "user32.dll" on Linux. */
#include <stdio.h>

/* OPENFILENAME as MeshCombineTest lays it out (sequential, strings as char*) */
struct OpenFileName
{
    int structSize; void *dlgOwner, *instance; const char *filter, *customFilter; int maxCustFilter, filterIndex;
    char *file; int maxFile; char *fileTitle; int maxFileTitle; const char *initialDir, *title; int flags;
    short fileOffset, fileExtension; const char *defExt; void *custData, *hook; const char *templateName;
    void *reservedPtr; int reservedInt, flagsEx;
};

int GetSaveFileName(struct OpenFileName *ofn)
{
    if (ofn == NULL || ofn->file == NULL || ofn->maxFile <= 0) return 0;
    int n = snprintf(ofn->file, ofn->maxFile, "%s/model.%s", ofn->initialDir ? ofn->initialDir : ".",
                     ofn->defExt && *ofn->defExt ? ofn->defExt : "txt");
    return n > 0 && n < ofn->maxFile;
}

/* no window system here: no active window */
void *GetActiveWindow(void) { return NULL; }
