// Stand-in for the Facebook and Twitter bridge (SocialNetworksUtillity): nothing is sent; what would be shared or tweeted is recorded.
using System.Collections.Generic;
using UnityEngine;

public class SocialNetworksUtillity : MonoBehaviour
{
    public static string ShareLink = "https://play.google.com/store/apps/details?id=com.formulacareer&hl=en";
    public static string ShareTitle = "Formula Career";
    public static string SharePictureLink = string.Empty;

    public class SharedPost
    {
        public string Link;
        public string Title;
        public string Description;
        public string PictureLink;
        public string Caption;
    }

    public List<SharedPost> Shared = new List<SharedPost>();
    public List<string> Tweets = new List<string>();
    public bool TwitterRequestTokenAsked;
    public string TwitterPin;

    public void Share(string link, string title, string description, string pictureLink, string caption)
    {
        Shared.Add(new SharedPost { Link = link, Title = title, Description = description, PictureLink = pictureLink, Caption = caption });
    }

    public void GetTwitterRequestToken()
    {
        TwitterRequestTokenAsked = true;
    }

    public void GetTwitterAccessToken(string pin)
    {
        TwitterPin = pin;
    }

    public void TweetMessage(string message)
    {
        Tweets.Add(message);
    }
}
