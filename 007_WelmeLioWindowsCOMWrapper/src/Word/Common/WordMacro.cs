/*
 * Looks up the Word.Application ProgID to detect Word. Create returns a new WordApplication only
 * when the lookup finds a type, and null otherwise, while IsAvailable also requires a COM type.
 */
using System;

namespace WelmeLio.Windows.COMWrapper.Word.Common;

public static class WordMacro {
    public static WordApplication? Create() {
        var wordType = Shared.ComHelpers.GetTypeFromProgID("Word.Application");
        return wordType is not null ? new WordApplication() : default(WordApplication?);
    }

    public static bool IsAvailable() {
        var wordType = Shared.ComHelpers.GetTypeFromProgID("Word.Application");
        return wordType is not null && wordType.IsCOMObject;
    }
}
