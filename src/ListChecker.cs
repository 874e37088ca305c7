/*
 * Tracks which of up to twenty diagnosis names the player has crossed out, each shown by a child
 * Image whose alpha switches between 0 and 1. When exactly one name is left, it reports that
 * child's index to GameplayLoopManager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ListChecker : MonoBehaviour
{
    // Start is called before the first frame update
    private bool[] isNameCrossedOut;

    void Start()
    {
        // Twenty slots; the state of child i is stored at index i.
        isNameCrossedOut = new bool[20];
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name.Contains("Crossour"))
            {
                isNameCrossedOut[i] = false;
                var image = transform.GetChild(i).GetComponent<Image>();
                image.color = new Color(1, 1, 1, 0);

                image.alphaHitTestMinimumThreshold = 0;

            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RegisterClick(int i)
    {
        Debug.LogError("YUPIDOO, HIT: " + i);

        // Callers pass a one-based number; it becomes the zero-based child and array index.
        i--;

        isNameCrossedOut[i] = !isNameCrossedOut[i];

        if (isNameCrossedOut[i])
        {
            transform.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            transform.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }

        int potentialCount = 0;

        int lastPotentialID = 0;

        // Counts the uncrossed names; when only one is left, lastPotentialID is its index.
        for (int x=0; x < 20; x++)
        {
            if (!isNameCrossedOut[x])
            {
                potentialCount++;
                lastPotentialID = x;
            }
        }

        if (potentialCount == 1)
        {
            FindObjectOfType<GameplayLoopManager>().RegisterFinishedDiagnose(lastPotentialID);
        }
    }
}
