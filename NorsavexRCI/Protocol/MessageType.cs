namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The first byte of every message on the wire. Values are fixed: a new kind takes the next
    /// free number.
    /// </summary>
    public enum MessageType : byte
    {
        Register = 1,
        ConnectionInfo = 2,
        ConnectionStatus = 3,
        PasswordChanged = 4,
        SetPassword = 5,
        GetClient = 6,
        BeginRemoteControl = 7,
        BeginFileTransferControl = 8,
        RemoteConnectResult = 9,
        RequestPaymentUrl = 10,
        ResponsePaymentUrl = 11,
        RequestLicenseInfo = 12,
        ResponseLicenseInfo = 13,
        EndStream = 14,
        MouseEvent = 15,
        KeyboardEvent = 16,
        WatchContacts = 30,
        ContactPresence = 31,
        OrderLicense = 32,
        ScreenFrame = 40,
        RequestDirectory = 50,
        ResponseDirectory = 51,
        CreateFolder = 52,
        RenameItem = 53,
        DeleteItem = 54,
        RequestFileData = 55,
        FileData = 56,
        WriteFileData = 57,
        FileOperationResult = 58,
    }
}
