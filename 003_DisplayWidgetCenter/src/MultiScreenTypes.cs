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

    // KVM upstream ports as read and written by VCPAPI.Get/SetKVMMode. Unchecking Smart KVM
    // writes 2 (the manual, USB-B side); the hotkey toggles between the two USB upstreams.
    public enum KVMTable
    {
        USBB = 2,
        USBC = 3,
    }
}
