/*
 * Holds one player's saved profile as a Json.NET-serialized record keyed by the player id,
 * covering currency, fuel, vehicles, career progress and race statistics. The constructor fills in
 * new-player defaults and takes the id from ConnectionManager.UserId. The profile picture is kept
 * outside serialization. SetPlayerPicture stores bytes and raises a flag that IsPictureDatachanged
 * reports once. GetPlayerPucture either serves cached bytes or starts one asynchronous load
 * through UserManager, using PlayerPictureId.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ServerlessBackend.Data;
using Newtonsoft.Json;
using Networking;

[System.Serializable]
public class PlayerDataSerializable : DataBase
{
	/// <summary>
	/// Uses PlayerId as the key of this record.
	/// </summary>
	public override object GetKey()
    {
        return this.PlayerId;
    }

    [JsonProperty]
    public string PlayerId { get; set; }

    [JsonProperty]
    public string FacebookId { get; set; }

    [JsonProperty]
    public string PlayerPassword { get; set; }

    /// <summary>
    /// Is private and has no JsonProperty, so Json.NET leaves it out; only PlayerPictureId is
    /// saved, and the bytes are fetched again when needed.
    /// </summary>
    private byte[] PictureData { get; set; }
    
    [JsonProperty]
    public string TeamName { get; set; }

    [JsonProperty]
    public string FirstName { get; set; }

    [JsonProperty]
    public string LastName { get; set; }

    [JsonProperty]
    public string Nationality { get; set; }

    [JsonProperty]
    public int Number { get; set; }

    [JsonProperty]
    public ulong Credits { get; set; }

    [JsonProperty]
    public ulong CreditsEarned { get; set; }

    [JsonProperty]
    public ulong CreditsSpent { get; set; }

    [JsonProperty]
    public ulong Cups { get; set; }

    [JsonProperty]
    public ulong CupsEarned { get; set; }

    [JsonProperty]
    public ulong CupsSpent { get; set; }

    [JsonProperty]
    public List<VehicleSerializableData> Vehicles { get; set; }

    [JsonProperty]
    public int SelectedRegion { get; set; }

    [JsonProperty]
    public int FuelBars { get; set; }

    [JsonProperty]
    public int MaxFuelBars { get; set; }

    [JsonProperty]
    public long FuelRefilledTimestamp { get; set; }

    [JsonProperty]
    public ulong Experience { get; set; }

    [JsonProperty]
    public ulong MPPoints { get; set; }

    [JsonProperty]
    public int CurrentDivision { get; set; }

    [JsonProperty]
    public int CurrentRace { get; set; }

    [JsonProperty]
    public Dictionary<string, int[][]> CareerProgress { get; set; }

    [JsonProperty]
    public List<int> UnlockedTracks { get; set; }

    [JsonProperty]
    public int NumberOfRaces { get; set; }

    [JsonProperty]
    public int NumberOfBronzeMedals { get; set; }

    [JsonProperty]
    public int NumberOfSilverMedals { get; set; }

    [JsonProperty]
    public int NumberOfGoldMedals { get; set; }

    [JsonProperty]
    public int NumberOfChampionships { get; set; }

    [JsonProperty]
    public List<string> FriendIds { get; set; }

    [JsonProperty]
    public bool IsAdmin { get; set; }

    public PlayerDataSerializable()
    {
        this.PlayerId = ConnectionManager.UserId;
        this.PictureData = null;
        this.PlayerPictureId = null;
        this.PictureDataLoading = false;
        this.TeamName = string.Empty;
        this.FirstName = string.Empty;
        this.LastName = string.Empty;
        this.Nationality = string.Empty;
        this.Number = 0;
        // New players start with 150000 credits and 5 cups.
        this.Credits = 150000;
        this.Cups = 5;
        this.Vehicles = new List<VehicleSerializableData>();
        // -1 marks that no region, division or race has been chosen yet; TrackData.GetDivision
        // maps -1 to index 0.
        this.SelectedRegion = -1;
        this.MaxFuelBars = 3;
        // Fuel starts full: FuelBars equals MaxFuelBars, which is 3.
        this.FuelBars = this.MaxFuelBars;
        this.FuelRefilledTimestamp = 0;
        this.Experience = 0;
        this.CurrentDivision = -1;
        this.CurrentRace = -1;
        this.CareerProgress = new Dictionary<string, int[][]>();
        this.UnlockedTracks = new List<int>();
    }

    public void SetPlayerPicture(byte[] bytes)
    {
        this.PictureData = bytes;
        this.PictureDataChanged = true;
    }

    /// <summary>
    /// Read-and-clear: returns true once after each SetPlayerPicture, then false until the picture
    /// is set again.
    /// </summary>
    public bool IsPictureDatachanged()
    {
        var result = this.PictureDataChanged;
        this.PictureDataChanged = false;
        return result;
    }

    private bool PictureDataChanged { get; set; }
    private bool PictureDataLoading { get; set; }
    /// <summary>
    /// Returns picture bytes without blocking. With loadIfNeeded false it returns whatever is
    /// cached, possibly null. Otherwise cached bytes are returned unless a load is pending. If
    /// nothing is cached and no load is pending, a load is started, and an empty array is returned
    /// until the callback fills PictureData.
    /// </summary>
    public byte[] GetPlayerPucture(bool loadIfNeeded = true)
    {
        if (!loadIfNeeded)
        {
            return this.PictureData;
        }

        if (this.PictureData != null && !this.PictureDataLoading)
        {
            return this.PictureData;
        }

        // The loading flag keeps repeated calls, such as one per frame, from starting more than
        // one load.
        if (!this.PictureDataLoading)
        {
            this.PictureDataLoading = true;
            if (!String.IsNullOrEmpty(this.PlayerPictureId))
            {
                UserManager.LoadPlayerPicture(false, this.PlayerPictureId, bytes =>
                {
                    this.PictureDataLoading = false;
                    // A failed load is stored as an empty array, which is non-null, so later calls
                    // return it instead of loading again.
                    this.PictureData = (bytes != null) ? bytes : new byte[0];
                });
            }
            else
            {
                // Without a picture id nothing is loaded and the flag is cleared at once, so each
                // call returns an empty array.
                this.PictureDataLoading = false;
            }
        }

        return new byte[0];
    }


    [JsonProperty]
    public string PlayerPictureId { get; set; }

	public override string ToString()
	{
        // The password is masked, and PlayerId is printed under the Email label.
        return "Firstname: " + this.FirstName + ";"
            + " Lastname: " + this.LastName + ";"
            + " Email: " + this.PlayerId + ";"
            + " Password: ***;"
            + " FacebookID: " + this.FacebookId + ";";
    }
}
