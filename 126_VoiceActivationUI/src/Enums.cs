namespace VoiceActivationUI
{
    /// <summary>
    /// Main page can be in differents states. This enum sets which
    /// buttons are enabled/disabled. That is also if buttons are shown
    /// or not.
    /// </summary>
    public enum MainPageState
    {
        VANotSupportedLangAvailable,
        VANotSupportedLangNotAvailable,
        VANotSupported,
        VoiceModelNotExistedCortanaOff,
        VoiceModelNotExistedCortanaOnHeyCortanaOff,
        VoiceModelNotExistedCortanaOnAudioAccesoriesConnected,
        VoiceModelNotExistedCortanaOnAudioAccesoriesNotConnected,
        VoiceModelExistedCortanaOffHeyCortanaOff,
        VoiceModelExistedCortanaOnHeyCortanaOff,
        VoiceModelExistedCortanaOnHeyCortanaOn,
        FTUAccesoriesNotConnected,
        FTUAccesoriesConnected,
        FTULangAccesoriesNotConnected,
        FTULangAccesoriesConnected
    }

    /// <summary>
    /// Clear Training button can be in two different states.
    /// </summary>
    public enum ClearTrainingBtnState
    {
        ClearTraining,
        StartTraining
    }
}
