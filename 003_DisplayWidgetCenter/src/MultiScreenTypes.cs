namespace DisplayWidgetCenter
{
    // Values the MultiScreen page uses by name. Written from their callers:
    // a PIP/PBP mode is the number of its style box (PIPPBPStyle1..8; PIPPBPApply_Click treats
    // 1-4 as PIP styles and 5-8 as PBP styles and sends the number to VCPAPI.SetPxPMode).
    public enum EPIPPBP_Mode : uint
    {
        E_PIPPBP_None = 0,
        E_PIPPBP_PIP = 1,
        E_PIPPBP_PIP_Tri = 2,
        E_PIPPBP_PBP = 3,
        E_PIPPBP_PBP_TRI = 4,
        E_PIPPBP_P_P = 5,
        E_PIPPBP_PP = 6,
        E_PIPPBP_BALL_2 = 7,
        E_PIPPBP_BALL = 8,
    }

    // Source 0 is "not used" (the page's initial value, and what the apply path tests against).
    public enum EPIPPBPSource
    {
        E_PIPPBP_Source_Disable = 0,
    }

    public enum EMultiFrameProperty : uint
    {
        // At most three layouts are chosen: MultiFrameValue holds three and the frame window
        // shows three layout slots.
        E_MF_BUTTON_MAX_COUNT = 3,
    }

    // KVM switch hotkey: the modifier keys of KeyBoardHook.CodeGroup, one bit per key
    // (Ctrl 1, Alt 2, Shift 4, Left 8). DEF (no key) switches the hook off.
    public enum KVMKeyGroup : uint
    {
        KEYBOARD_KEY_GROUP_DEF = 0,
        KEYBOARD_KEY_GROUP_Ctrl = 1,
        KEYBOARD_KEY_GROUP_Alt = 2,
        KEYBOARD_KEY_GROUP_Ctrl_Alt = 3,
        KEYBOARD_KEY_GROUP_Shift = 4,
        KEYBOARD_KEY_GROUP_Ctrl_Shift = 5,
        KEYBOARD_KEY_GROUP_Alt_Shift = 6,
        KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift = 7,
        KEYBOARD_KEY_GROUP_Left = 8,
        KEYBOARD_KEY_GROUP_Ctrl_Left = 9,
        KEYBOARD_KEY_GROUP_Alt_Left = 10,
        KEYBOARD_KEY_GROUP_Ctrl_Alt_Left = 11,
        KEYBOARD_KEY_GROUP_Shift_Left = 12,
        KEYBOARD_KEY_GROUP_Ctrl_Shift_Left = 13,
        KEYBOARD_KEY_GROUP_Alt_Shift_Left = 14,
        KEYBOARD_KEY_GROUP_Ctrl_Alt_Shift_Left = 15,
    }

    // KVM upstream ports as read and written by VCPAPI.Get/SetKVMMode. Unchecking Smart KVM
    // writes 2 (the manual, USB-B side); the hotkey toggles between the two USB upstreams.
    public enum KVMTable
    {
        USBB = 2,
        USBC = 3,
    }
}
