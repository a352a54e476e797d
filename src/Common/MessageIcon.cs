global using MessageKind = MessageIcon;

/// <summary>The picture a message or question box shows beside its text.</summary>
public enum MessageIcon
{
    None,
    Message,
    Information,
    Question,
    Warning,
    Error,

    // the other names the windows call the same pictures by
    Alert = Warning,
    MsgOk = Information,
    YesNo = Question,
    Uzasvedomeni = Question,
    Chyba = Error,
    Err = Error,
    MsgError = Error,
    OkErr = Error,
    Stop = Error,
    ok = Error,
}
