/*
 * Shows an IntVariable in a Text, counting toward each new value over several frames and
 * zero-padding to minLength digits.
 */
using UnityEngine;
using TaldeTec;
using UnityEngine.UI;

public class ShowNumber : MonoBehaviour
{
    public IntVariable number;
    public Text textUI;
    public int minLength = 1;

    int trackNumber;

    void Awake()
    {
        trackNumber = number;
    }

    void Update()
    {
        if (trackNumber != number)
        {
            trackNumber = MoveTowards(trackNumber, number);
            string st = trackNumber.ToString();
            // With minLength 3, the value 7 shows as 007.
            if (st.Length < minLength)
            {
                st = trackNumber.ToString("D" + minLength);
            }
            textUI.text = st;
        }
    }

    /// <summary>
    /// Moves a quarter of the way, truncated, plus at least one: 0 toward 100 gives 26, then 45.
    /// </summary>
    private int MoveTowards(int oldNum, int newNum)
    {
        int result = (int)(0.75f * (float)oldNum + 0.25f * (float)newNum);
        if (result < newNum)
        {
            result++;
            if (result > newNum)
            {
                result = newNum;
            }
        }
        else if (result > newNum)
        {
            result--;
            if (result < newNum)
            {
                result = newNum;
            }
        }
        return result;
    }
}
