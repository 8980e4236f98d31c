// Stands in for the Windows calls AcMrUiUtil makes (user32.dll): GetCursorPos, SetCursorPos and
// SetFocus. One cursor position and one focused window handle are kept.
typedef struct { int x; int y; } POINT;

static POINT s_cursor;
static void* s_focus;

int GetCursorPos(POINT* point)
{
    *point = s_cursor;
    return 1;
}

int SetCursorPos(int x, int y)
{
    s_cursor.x = x;
    s_cursor.y = y;
    return 1;
}

void* SetFocus(void* hwnd)
{
    void* previous = s_focus;
    s_focus = hwnd;
    return previous;
}
