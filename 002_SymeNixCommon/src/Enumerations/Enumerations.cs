/*
 * Enumerations covering mobile identity verification, requests sent to the mobile app, rejection
 * reasons, member preferences, email kinds, member levels, offer, card and balance types, and
 * streak messages. Description attributes attach an image file name to each member level and a
 * display message to each streak step. MobileAppRequest is a bit-flag set, so several requests can
 * be combined in one value.
 */
using System;
using System.ComponentModel;

namespace SymeNix.Common.Enumerations
{
	public enum MobileVerificationStatus
	{
		/// <summary>
		/// Required is -1, so the default value 0 is Pending rather than Required.
		/// </summary>
		Required = -1,
		Pending = 0,
		Approved = 1,
		Rejected = 2,
		UploadSubmitted = 3
	}

	/// <summary>
	/// Each member is a distinct power of two so requests combine with bitwise OR; for example,
	/// photo plus video is 1 | 4 = 5, and NoAction means no bits set.
	/// </summary>
	[Flags]
	public enum MobileAppRequest
	{
		NoAction = 0,
		RequestUpdateAccountPhoto = 1,
		RequestUpdateId = 2,
		RequestUpdateVideo = 4,
		WritePhysicalNumberOnIdCard = 8
	}

	public enum MobileVerificationRejectionReason
	{
		/// <summary>
		/// Because None is -1, an unset (default) value of this enum is IdInvalid, not None.
		/// </summary>
		None = -1,
		IdInvalid = 0,
		BadIdImage = 1,
		BadProfileImage = 2,
		BadVideo = 3
	}

	public enum Preference
	{
		AlwaysPostChange = 1,
		NotReceiveOffersEmail = 2,
		ReceiptsByEmail = 3,
		ReceiveNews = 4,
		/// <summary>
		/// Values are not contiguous; 20 follows 4.
		/// </summary>
		ReceiveOffersSms = 20
	}

	public enum EmailType
	{
		/// <summary>
		/// No explicit values, so members number from 0 in declaration order, and inserting one
		/// shifts every later value.
		/// </summary>
		ResetPassword,
		VerifyEmail,
		VerifyEmailSuspend,
		VerifyEmailWelcome,
		PersonalMessage,
		Receipt,
        GiftCard
	}

	public enum MemberLevel
	{
		/// <summary>
		/// Each Description holds the image file name for that level; Black, at 0, is the default.
		/// </summary>
		[Description("Black.png")]
		Black = 0,
		[Description("Member.png")]
		Member = 1,
		[Description("Silver.png")]
		Silver = 2,
		[Description("Gold.png")]
		Gold = 3,
		[Description("Platinum.png")]
		Platinum = 4,
		[Description("Diamond.png")]
		Diamond = 5
	}

	public enum OfferType
	{
		Regular = 0,
		FirstTime = 1
	}

	
	public enum CreditCardType
	{
		Unknown = 0,
		Visa = 1,
		Mastercard = 2,
		Amex = 3,
		Diners = 4,
		Other = 5
	}

	public enum BalanceType
	{
		Unknown = 0,
		Account = 1,
		Collagen = 2,
		VibroSlim = 3,
		Aqua = 4,
		Cash = 5,
		Card = 6,
		Tanning = 7
	}

	public enum MemberLevelMessages
	{
		/// <summary>
		/// Implicit values run 0 to 12, so casting a streak count such as 5 gives Streak5.
		/// </summary>
		[Description("Start the hunt.")]
		Streak0,
		[Description("The hunt for Stars is on. Go get them!")]
		Streak1,
		[Description("You’re on your way. Good job!")]
		Streak2,
		[Description("Your streak is building. Well done!")]
		Streak3,
		[Description("You’re on a roll. Keep going!")]
		Streak4,
		[Description("Almost halfway. You can do it!")]
		Streak5,
		[Description("You’re halfway to the grand prize!")]
		Streak6,
		[Description("Impressive! Keep going!")]
		Streak7,
		[Description("Wow! You’re two thirds of the way to the prize!")]
		Streak8,
		[Description("Yes! That’s how it’s done! ")]
		Streak9,
		[Description("You’re almost there! Stay in the game!")]
		Streak10,
		[Description("Wow! Just one more to go!")]
		Streak11,
		[Description("Congratulations, you won the grand prize!")]
		Streak12
	}
}
