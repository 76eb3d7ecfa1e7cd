namespace DisplayWidgetCenter
{
    // Values the MultiScreen page uses by name. Written from their callers:
    // a PIP/PBP mode is the number of its style box (PIPPBPStyle1..8): PIPPBPApply_Click sends it
    // to VCPAPI.SetPxPMode (0xF4) and treats 1-4 as PIP and 5-8 as PBP; the page's load maps the
    // 0xF4 values 1-7 back to PIPPBPStyle1-7; PIPDragManager takes 1-4 as the PIP corners.
    public enum EPIPPBP_Mode : uint
    {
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

    // KVM upstream ports as read and written by VCPAPI.Get/SetKVMMode (0xF3): 1 is Smart KVM,
    // 2 and 3 are the two manual upstreams (the page's load unchecks Smart KVM for both, and
    // unchecking it writes 2); the hotkey toggles between them.
    public enum KVMTable
    {
        USBB = 2,
        USBC = 3,
    }
}
