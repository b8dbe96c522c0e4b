/*
 * Shows one letter on an alphabet item. It finds the children Alphabet_A to Alphabet_Z, including
 * inactive ones, and activates only the child matching the given letter.
 */
using UnityEngine;
using Tangent.Game;

public class TomInGameItemAlphabet : TomInGameItem
{
    Transform[] alphabet;

    public void SetLetter(string letter)
    {
        alphabet = new Transform[26];

        for (int i = 0; i < alphabet.Length; i++)
        {
            string o = ((char)(i + 'A')).ToString();
            alphabet[i] = Radical.FindChildIncludingDeactivated(transform, string.Format("Alphabet_{0}", o));
            if (alphabet[i] != null)
            {
                alphabet[i].gameObject.SetActive(letter == o);
            }
        }
    }
}
