// Stand-in for Unity's social API types (UnityEngine.SocialPlatforms): user profiles and scores of the local social platform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IScore
	{
		long value { get; }
		string userID { get; }
	}

	internal class UserProfile : IUserProfile
	{
		public string userName { get; set; }
		public string id { get; set; }
	}

	internal class LocalUser : UserProfile, ILocalUser
	{
		public bool authenticated { get; set; }

		public void Authenticate(Action<bool> callback)
		{
			// The stand-in's player is always known to the service, so sign-in succeeds.
			authenticated = true;
			Debug.Log("Social: signed in");
			if (callback != null) callback(true);
		}
	}

	internal class Score : IScore
	{
		public long value { get; set; }
		public string userID { get; set; }
	}
}
