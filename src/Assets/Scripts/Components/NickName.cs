/*
 * Validates a nickname in three steps (minimum byte length, maximum byte length, then allowed
 * characters) and shows one notice popup for the first step that fails. Length counts each ASCII
 * character as one byte and every other character as two.
 */
using UnityEngine;
using System;
using System.Text;

public class NickName
{
    public const int kNickNameByteMin = 4;
    public const int kNickNameByteMax = 12;

    /// <summary>
    /// Example: three Hangul syllables count 6 and pass both length checks; "abc" counts 3 and
    /// fails the minimum; seven Hangul syllables count 14 and fail the maximum.
    /// </summary>
    public static bool IsValidText(string text)
    {
        int textCount = GetTextByteCount(text);

        if (textCount < kNickNameByteMin)
        {
            string str = ResourceManager.Instance.GetString("ui_nicknamepopup_bytemin");
            PopupManager.Instance.AddNoticeSimple(str, false);
            return false;
        }

        if (textCount > kNickNameByteMax)
        {
            string str = ResourceManager.Instance.GetString("ui_nicknamepopup_bytemax");
            PopupManager.Instance.AddNoticeSimple(str, false);
            return false;
        }

        if (!CheckValidChar(text))
        {
            string str = ResourceManager.Instance.GetString("ui_nicknamepopup_invalidchar");
            PopupManager.Instance.AddNoticeSimple(str, false);
            return false;
        }

        return true;
    }

    private static int GetTextByteCount(string text)
    {
        int byteCount = 0;

        char[] charArray = text.ToCharArray();

        for (int i = 0; i < charArray.Length; ++i)
        {
            // Counts UTF-16 code units, so a character outside the Basic Multilingual Plane adds
            // 4.
            int charToInt = Convert.ToInt32(charArray[i]);

            if ((charToInt < 0) || (charToInt >= 128))
            {
                byteCount += 2;
            }
            else
            {
                ++byteCount;
            }
        }

        return byteCount;
    }

    static bool CheckValidChar(string s)
    {
        // Rejects anything that is not a letter or digit, such as spaces or underscores. Digits
        // pass, and char.IsDigit also accepts non-ASCII decimal digits. Any other letter must be
        // ASCII or fall in one of the listed ranges.
        for (int i = 0; i < s.Length; ++i)
        {
            char input = s[i];

            if (!char.IsLetterOrDigit(input))
            {
                return false;
            }

            if (!char.IsDigit(input))
            {
                // 영어 대소문자 이외 문자
                if ((input < 'a' || input > 'z') && (input < 'A' || input > 'Z'))
                {
                    // 한글
                    if (!(input >= 0xAC00 && input <= 0xD7AF))
                    {
                        // 히라가나
                        if (!(input >= 0x3040 && input <= 0x309F))
                        {
                            // 가타가나
                            if (!(input >= 0x30A0 && input <= 0x30FF))
                            {
                                // 한자
                                if (!((input >= 0x4E00 && input <= 0x9FCF)
                                    || (input >= 0x3400 && input <= 0x4DBF)))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }

        return true;
    }
}
