/*
 * Filters the text of the UIInput on the same GameObject with three skip flags, dropping digits,
 * letters or other characters, and writes the result back when the input changes or is submitted.
 * Awake must have found a UIInput before either handler runs.
 */
using UnityEngine;
using System.Text;

public class InputExtention : MonoBehaviour
{
    UIInput _input;

    public TextAsset checkLetterList;   //폰트로 표현 가능한 문자들.

    public bool isSkipNumber;
    public bool isSkipSpecialLetters;
    public bool isSkipLetters;

    void Awake()
    {
        if (_input == null)
        {
            _input = GetComponent<UIInput>();
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Scans the asset's whole text for each character checked; with no asset assigned the answer
    /// is false.
    /// </summary>
    private bool IsFontLetters(char letters)
    {
        if (checkLetterList == null)
        {
            return false;
        }

        for (int i = 0; i < checkLetterList.text.Length; ++i)
        {
            if (checkLetterList.text[i] == letters)
            {
                return true;
            }
        }

        return false;
    }

    string Except(string inputString)
    {
        // With all three flags off, the input comes back unchanged and checkLetterList is never
        // consulted.
        if (!isSkipNumber && !isSkipSpecialLetters && !isSkipLetters)
        {
            return inputString;
        }

        StringBuilder builder = new StringBuilder();

        for (int i = 0; i < inputString.Length; ++i)
        {
            char input = inputString[i];

            //영어, 한글, 숫자, 특수문자 제외.
            if (char.IsLetterOrDigit(input))
            {
                if (char.IsDigit(input))
                {
                    if (!isSkipNumber)
                    {
                        builder.Append(input);
                    }
                }
                else
                {
                    // A letter is kept only when isSkipLetters is off and, if checkLetterList is
                    // set, only when the list contains it. Example: "a1!" with only isSkipNumber
                    // on gives "a!".
                    if (!isSkipLetters)
                    {
                        if (checkLetterList)
                        {
                            if (IsFontLetters(input))
                            {
                                builder.Append(input);
                            }
                        }
                        else
                        {
                            builder.Append(input);
                        }
                    }
                }
            }
            else
            {
                // Anything that is not a letter or digit, including spaces and punctuation, counts
                // as special here.
                if (!isSkipSpecialLetters)
                {
                    builder.Append(input);
                }
            }
        }

        return builder.ToString();
    }

    void OnInputChanged()
    {
        StringBuilder builder = new StringBuilder();

        builder.Append(Except(_input.text));
        _input.text = builder.ToString();
    }

    void OnSubmit(string inputString)
    {
        _input.text = Except(inputString);
    }
}
