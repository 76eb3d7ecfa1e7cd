namespace DisplayIpc
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Enum value for the UIOperationMessage.UIOperation
    /// </summary>
    public enum UIOperation
    {
        /// <summary>
        /// Activate the microphone
        /// </summary>
        [EnumMember(Value = "activate")]
        Activate,

        /// <summary>
        /// Microphone is listening
        /// </summary>
        [EnumMember(Value = "listening")]
        Listening,

        /// <summary>
        /// Deactivate the microphone
        /// </summary>
        [EnumMember(Value = "deactivate")]
        Deactivate,

        /// <summary>
        /// Accessibility Mode has been enabled
        /// </summary>
        [EnumMember(Value = "enabled")]
        Enabled,

        /// <summary>
        /// Accessibility Mode has been disabled
        /// </summary>
        [EnumMember(Value = "disabled")]
        Disabled,

        /// <summary>
        /// Show AIR Message in the UI
        /// </summary>
        [EnumMember(Value = "show_ai_message")]
        ShowAIMessage,

        /// <summary>
        /// Show user message in the UI
        /// </summary>
        [EnumMember(Value = "show_user_message")]
        ShowUserMessage,

        /// <summary>
        /// Show error message in the UI
        /// </summary>
        [EnumMember(Value = "show_error_message")]
        ShowErrorMessage,

        /// <summary>
        /// Show the bubble window
        /// </summary>
        // The wire names of the three values below are placeholders in this file's style: the wire
        // text of these three is not known.
        [EnumMember(Value = "bubble_show")]
        BubbleShow,

        /// <summary>
        /// Hide the bubble window
        /// </summary>
        [EnumMember(Value = "bubble_hide")]
        BubbleHide,

        /// <summary>
        /// Show the AI agent's visual (AI Visual) response in the UI
        /// </summary>
        [EnumMember(Value = "show_ai_visual_message")]
        GetAiAgentVisualResponse,
    }
}
