using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

// A mail with attached files, sent through the system's Simple MAPI mail program (MAPI32.DLL):
// at once, or shown first in the mail program's own window. A call returns the MAPI result
// code (0 when it went well); GetLastError says what the last code means.
public sealed class LegacyDocument
{
    private const int MapiLogonUi = 0x00000001;
    private const int MapiDialog = 0x00000008;
    private const int MapiTo = 1;

    private readonly List<string> attachments = new List<string>();
    private readonly List<string> recipients = new List<string>();
    private int lastError;

    public void AddAttachment(string path)
    {
        attachments.Add(path);
    }

    public void AddRecipient(string address)
    {
        recipients.Add(address);
    }

    public int SendMail(string subject, string body) => Send(subject, body, MapiLogonUi);

    public int ShowMailDialog(string subject, string body) => Send(subject, body, MapiLogonUi | MapiDialog);

    public string GetLastError()
    {
        switch (lastError)
        {
            case 0: return "OK";
            case 1: return "The user cancelled the mail.";
            case 2: return "The mail program failed.";
            case 3: return "The mail program could not log in.";
            case 5: return "There is not enough memory to send the mail.";
            case 11: return "An attached file was not found.";
            case 12: return "An attached file could not be opened.";
            case 14: return "A recipient's address is not known.";
            case 15: return "The mail has a recipient of a wrong kind.";
            case 21: return "A recipient's address is ambiguous.";
            case 25: return "The mail program rejected the mail's text.";
            case 26: return "The mail program is not available.";
            default: return "The mail program answered " + lastError + ".";
        }
    }

    private int Send(string subject, string body, int flags)
    {
        MapiMessage message = new MapiMessage { Subject = subject, NoteText = body };
        int recipientSize = Marshal.SizeOf(typeof(MapiRecipDesc));
        int fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
        IntPtr recipientBlock = IntPtr.Zero;
        IntPtr fileBlock = IntPtr.Zero;
        try
        {
            if (recipients.Count > 0)
            {
                recipientBlock = Marshal.AllocHGlobal(recipientSize * recipients.Count);
                for (int i = 0; i < recipients.Count; i++)
                {
                    MapiRecipDesc recipient = new MapiRecipDesc { RecipClass = MapiTo, Name = recipients[i], Address = "SMTP:" + recipients[i] };
                    Marshal.StructureToPtr(recipient, recipientBlock + i * recipientSize, false);
                }
                message.Recips = recipientBlock;
                message.RecipCount = recipients.Count;
            }
            if (attachments.Count > 0)
            {
                fileBlock = Marshal.AllocHGlobal(fileSize * attachments.Count);
                for (int i = 0; i < attachments.Count; i++)
                {
                    MapiFileDesc file = new MapiFileDesc { Position = -1, Path = attachments[i], Name = Path.GetFileName(attachments[i]) };
                    Marshal.StructureToPtr(file, fileBlock + i * fileSize, false);
                }
                message.Files = fileBlock;
                message.FileCount = attachments.Count;
            }
            lastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, flags, 0);
        }
        finally
        {
            Free(recipientBlock, recipients.Count, recipientSize, typeof(MapiRecipDesc));
            Free(fileBlock, attachments.Count, fileSize, typeof(MapiFileDesc));
        }
        return lastError;
    }

    private static void Free(IntPtr block, int count, int size, Type type)
    {
        if (block == IntPtr.Zero)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            Marshal.DestroyStructure(block + i * size, type);
        }
        Marshal.FreeHGlobal(block);
    }

    [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
    private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private sealed class MapiMessage
    {
        public int Reserved;
        public string Subject;
        public string NoteText;
        public string MessageType;
        public string DateReceived;
        public string ConversationId;
        public int Flags;
        public IntPtr Originator;
        public int RecipCount;
        public IntPtr Recips;
        public int FileCount;
        public IntPtr Files;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct MapiRecipDesc
    {
        public int Reserved;
        public int RecipClass;
        public string Name;
        public string Address;
        public int EntryIdSize;
        public IntPtr EntryId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct MapiFileDesc
    {
        public int Reserved;
        public int Flags;
        public int Position;
        public string Path;
        public string Name;
        public IntPtr Type;
    }
}
