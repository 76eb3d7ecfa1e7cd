/*
 * Defines the enums that name IPC message categories and their sub-kinds: message types, event
 * names, UI operations, user and monitor configuration, monitor commands, and command verbs.
 * Members have no explicit numbers, so each enum counts from 0 in declaration order.
 */
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

// Inter-Process Communication message types and mapping for Display Device Control Process

namespace DisplayIpc
    {
    /// <summary>
    /// Each EnumMember value matches the member name, so a serializer that reads EnumMember
    /// attributes writes the same text as the name.
    /// </summary>
    public enum MessageType
        {
        [EnumMember(Value = "UserConfig")]
        UserConfig,

        [EnumMember(Value = "Event")]
        Event,
        
        [EnumMember(Value = "UIOperation")]
        UIOperation,
        
        [EnumMember(Value = "MonitorCommand")]
        MonitorCommand,
        
        [EnumMember(Value = "MonitorConfig")]
        MonitorConfig,
        
        [EnumMember(Value = "UserMessage")]
        UserMessage,
        
        [EnumMember(Value = "DisambiguationMessage")]
        DisambiguationMessage,
        
        [EnumMember(Value = "AirVisionCommand")]
        AirVisionCommand
        }

    public enum UserConfigMessageType
        {
        Get,
        Set,
        Error
        }

    /// <summary>
    /// PipeServer checks RegisterClient on incoming Event messages to map the sender's client id to
    /// the server instance that received the message.
    /// </summary>
    public enum EventName
        {
        RegisterClient,
        DeviceChanged,
        StartRecording,
        StopRecording,
        InternalError,
        HealthCheck,
        StopAIAgent
        }

    public enum EventMessageType
        {
        GeneralEvent,
        ErrorEvent,
        HealthCheck,
        Response
        }

    public enum UIOperation
        {
        Activate,
        Listening,
        Deactivate,
        Enabled,
        Disabled,
        ShowAIMessage,
        ShowUserMessage,
        ShowErrorMessage
        }

    public enum MonitorConfigMessageType
        {
        Get,
        Set,
        Error
        }
    public enum UserConfigName
        {
        ATicket,
        Locale,
        EnableWakeWord
        }

    public enum MonitorCommandType
        {
        Get,
        Set,
        Response,
        Error
        }

    /// <summary>
    /// Inserting or reordering members shifts the implicit numbers of those after them, which
    /// changes any value stored or sent as a number.
    /// </summary>
    public enum MonitorCommandName
        {
        Brightness,
        Contrast,
        Hue,
        Saturation,
        Sharpness,
        ColorTemperature,
        RedGain,
        GreenGain,
        BlueGain,
        RedOffset,
        GreenOffset,
        BlueOffset,
        BlueLightFilter,
        ShadowBoost,
        DisplayMode,
        ResetModeDefaults,
        DynamicDimming,
        HDRSettings,
        OverDrive,
        AiVisual,
        Crosshair,
        FPSCounter,
        GamePlusTimer,
        DisplayAlignment,
        ScreenMove,
        PixelCleaningReminder,
        Volume,
        Mute,
        UnKnow
        }

    public enum UIContext
        {
        Command,
        QA
        }

    public enum DisambiguationMessageType
        {
        Get,
        Set,
        Error
        }

    /// <summary>
    /// The verbs here include relative changes (Increase, Decrease) that MonitorCommandType does
    /// not have.
    /// </summary>
    public enum CommandVerb
        {
        Get,
        Set,
        Increase,
        Decrease
        }
    }
