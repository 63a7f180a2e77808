/*
 * Two ways to restrict a TextMeshPro input field to letters and digits. One is a validator asset
 * that also caps the length and writes the character into the text itself. The other is a
 * component that installs a plain filter callback on the field while it is enabled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ValidatorIsLetterOrNum", menuName = "DorlaVia/TextValidator/IsLetterOrNum")]
public class IsLetterOrNumValidator : TMPro.TMP_InputValidator
{
    public int MaxLength = 15;

    public override char Validate(ref string text, ref int pos, char ch)
    {
        // Characters at or past MaxLength are refused; returning '\0' rejects the character.
        if (pos < MaxLength)
        {
            if (char.IsLetter(ch) || char.IsDigit(ch))
            {
                // This validator inserts the accepted character at pos, or appends it at the end,
                // and advances pos itself.
                System.Text.StringBuilder sb = new System.Text.StringBuilder(text);

                if (sb.Length > pos)
                    sb.Insert(pos, ch);
                else
                    sb.Append(ch);

                ++pos;

                text = sb.ToString();

                return ch;
            }
            else
            {
                return '\0';
            }
        }
        else
        {
            return '\0';
        }
    }
}

public class TextValidationEvent: MonoBehaviour
{
    public TMPro.TMP_InputField input;
    
    private void OnEnable()
    {
        if (input)
        {
            // Replaces any existing callback on the field; OnDisable sets it back to null.
            input.onValidateInput = ValidateInput;
        }
    }

    private void OnDisable()
    {
        if (input)
        {
            input.onValidateInput = null;
        }
    }

    private static char ValidateInput(string text, int charIndex, char addedChar)
    {
        if (!char.IsLetter(addedChar) && !char.IsDigit(addedChar))
        {
            return '\0';
        }

        return addedChar;
    }
}
