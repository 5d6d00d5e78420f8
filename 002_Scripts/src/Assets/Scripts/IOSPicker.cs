using UnityEngine;
using System.Runtime.InteropServices;

namespace ImageAndVideoPicker
{
	public class IOSPicker
	{
		[DllImport("__Internal")]
		private static extern void _PickImage(bool isEdit);

		[DllImport ("__Internal")]
		private static extern void _PickVideo (bool Edit);
		
		[DllImport("__Internal")]
		private static extern void _PickContact();

	    public static void BrowseImage(bool cropping)
	    {
		    if(Application.platform == RuntimePlatform.WindowsEditor)
            {

            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
#if (UNITY_IOS)
	            _PickImage(cropping);
#endif
	        }
        }

        public static void BrowseVideo()
        {
	        if(Application.platform == RuntimePlatform.WindowsEditor)
		    {

		    }
		    else if (Application.platform == RuntimePlatform.IPhonePlayer)
		    {
#if (UNITY_IOS)
				_PickVideo(false);
#endif
        }
        }

        public static void BrowseContact()
        {
	        if(Application.platform == RuntimePlatform.WindowsEditor)
		    {

		    }
		    else if (Application.platform == RuntimePlatform.IPhonePlayer)
		    {
#if (UNITY_IOS)
				_PickContact();
#endif
	        }
        }
    }
}
