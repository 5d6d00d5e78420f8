/*
 * Fills five UI Text labels with the player's race, medal and championship totals from PlayerData,
 * once when the object starts. The labels are not refreshed afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsStatsGUI : MonoBehaviour
{
    public GameObject NumberOfRaces;
    public GameObject NumberOfBronzeMedals;
    public GameObject NumberOfSilverMedals;
    public GameObject NumberOfGoldMedals;
    public GameObject NumberOfChampionshipsWon;

    // Use this for initialization
    void Start()
    {
        // Each referenced object must carry a Text component on itself, or the assignment fails.
        NumberOfRaces.transform.GetComponent<Text>().text = PlayerData.NumberOfRaces.ToString();
        NumberOfBronzeMedals.transform.GetComponent<Text>().text = PlayerData.NumberOfBronzeMedals.ToString();
        NumberOfSilverMedals.transform.GetComponent<Text>().text = PlayerData.NumberOfSilverMedals.ToString();
        NumberOfGoldMedals.transform.GetComponent<Text>().text = PlayerData.NumberOfGoldMedals.ToString();
        NumberOfChampionshipsWon.transform.GetComponent<Text>().text = PlayerData.NumberOfChampionships.ToString();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
