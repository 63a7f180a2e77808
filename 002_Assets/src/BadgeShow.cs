/*
 * Renders a layered badge from five indexes into the color, pattern and symbol tables of data, and
 * packs or unpacks those indexes as one int with two decimal digits per index. Random picks,
 * explicit indexes and decoded hashes all write UsedIndexes and then call the parameterless
 * SetupFlag, which paints the images and passes the same array on to each badge in
 * NextControledBadges. A negative hash hides the badge layers and shows NonClan instead.
 */
using Assets.Scripts.Data.Multiplayer.Clan;
using UnityEngine;
using UnityEngine.UI;

public class BadgeShow : MonoBehaviour
{
    public Image Background;
    public Image Pattern;
    public Image Symbol;
    public Image NonClan;
    public Image Frame;
    public ClanFlagData data;
    public BadgeShow[] NextControledBadges;

    /// <summary>
    /// Order is background color, pattern, pattern color, symbol, symbol color; GetHash and
    /// SetupFlagFromHash rely on this order.
    /// </summary>
    public int[] UsedIndexes = new int[5];

    [ContextMenu("Random")]
    public void SetupRandom()
    {
        // Integer Random.Range excludes its upper bound, so each pick is a valid index.
        int randomBGColor = Random.Range(0, data.Colors.Length);
        int randPatternIndex = Random.Range(0, data.Patterns.Length);
        int randPatternColor = Random.Range(0, data.Colors.Length);
        int randSymbolIndex = Random.Range(0, data.Symbols.Length);
        int randSymbolColor = Random.Range(0, data.Colors.Length);

        SetupFlag( randomBGColor,
         randPatternIndex,
         randPatternColor,
         randSymbolIndex,
         randSymbolColor);
    }

    [ContextMenu("TestHash")]
    public void Hash()
    {
        SetupFlagFromHash(GetHash());
    }

    public void SetupFlagFromHash(int hash)
    {
        if (hash < 0)
        {
            ShowBadge(false);
            return ;
        }
        else ShowBadge(true);

        for (int i = 0; i < UsedIndexes.Length; i++)
        {
            // Drops the lower digit pairs, and the next line keeps the last two digits: for hash
            // 200040103 and i = 2, 200040103 / 10000 = 20004, then 20004 - 20000 = 4.
            int temp = hash / Mathf.FloorToInt(Mathf.Pow(100, i));
            temp -= (temp / 100) * 100;
            UsedIndexes[i] = temp;
        }
        SetupFlag();
    }
    public void SetupFlag(int BGColorIndex ,
        int PatternIndex ,
        int PatternColorIndex ,
        int SymbolIndex ,
        int SymbolColorIndex )
    {
        UsedIndexes[0] = BGColorIndex;
        UsedIndexes[1] = PatternIndex;
        UsedIndexes[2] = PatternColorIndex;
        UsedIndexes[3] = SymbolIndex;
        UsedIndexes[4] = SymbolColorIndex;
        SetupFlag();
    }

    public void SetupFlag()
    {
        if (Background != null)
        {
            // Modulo wraps indexes past the table length, so any decoded pair up to 99 still picks
            // an entry.
            Background.color = data.Colors[UsedIndexes[0]% data.Colors.Length];
        }
        if (Pattern != null)
        {
            // A null pattern entry hides the layer, but its color is still set below.
            if (data.Patterns[UsedIndexes[1] % data.Patterns.Length] == null)
            {
                Pattern.gameObject.SetActive(false);
            }
            else
            {
                Pattern.gameObject.SetActive(true);
                Pattern.sprite = data.Patterns[UsedIndexes[1]% data.Patterns.Length];
            }
            Pattern.color = data.Colors[UsedIndexes[2] % data.Colors.Length];
        }
        if (Symbol != null)
        {
            if (data.Symbols[UsedIndexes[3] % data.Symbols.Length] == null)
            {
                Symbol.gameObject.SetActive(false);
            }
            else
            {
                Symbol.gameObject.SetActive(true);
                Symbol.sprite = data.Symbols[UsedIndexes[3] % data.Symbols.Length];
            }
            Symbol.color = data.Colors[UsedIndexes[4] % data.Colors.Length];
        }
        SetNexBadges();
    }

    void SetNexBadges()
    {
        if (NextControledBadges == null) return;
        for (int i = 0; i < NextControledBadges.Length; i++)
        {
            if (NextControledBadges[i] != null)
            {
                // The array itself is shared, not copied, so followers see later writes to these
                // indexes, and each follower forwards to its own followers.
                NextControledBadges[i].UsedIndexes = UsedIndexes;
                NextControledBadges[i].SetupFlag();
            }
        }
    }
    public int GetHash()
    {
        int sum = 0;
        for (int i = 0; i < UsedIndexes.Length; i++)
        {
            // Indexes must stay within 0..99 to decode back unchanged: [3,1,4,0,2] gives 3 + 100 +
            // 40000 + 0 + 200000000 = 200040103.
            sum += Mathf.FloorToInt(UsedIndexes[i] * Mathf.Pow(100, i));
        }
        return sum;
    }

    public void ShowBadge(bool show)
    {
        if(NonClan) NonClan.gameObject.SetActive(!show);
        if (Background) Background.gameObject.SetActive(show);
        if (Pattern) Pattern.gameObject.SetActive(show);
        if (Symbol) Symbol.gameObject.SetActive(show);
        if (Frame) Frame.gameObject.SetActive(show);
    }

}
