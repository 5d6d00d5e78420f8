/*
 * Mirrors the player's credit and cup earned and spent counters into four Text objects every
 * frame. Each field must reference an object with a Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyStatsGUI : MonoBehaviour
{
    #region Variables
    public GameObject CreditsEarned;
    public GameObject CreditsSpent;

    public GameObject CupsEarned;
    public GameObject CupsSpent;
    #endregion

    #region Unity methods
    void Start()
    {
        
    }

    void Update()
    {
        CreditsEarned.GetComponent<Text>().text = PlayerData.CreditsEarned.ToString();
        CreditsSpent.GetComponent<Text>().text = PlayerData.CreditsSpent.ToString();

        CupsEarned.GetComponent<Text>().text = PlayerData.CupsEarned.ToString();
        CupsSpent.GetComponent<Text>().text = PlayerData.CupsSpent.ToString();
    }
    #endregion
}
