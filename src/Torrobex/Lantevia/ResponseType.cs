/*
 * Response codes run from 0 to 26, and every member has an explicit value. Reordering members
 * keeps their numbers, but editing a number changes which outcome a received code maps to.
 */
using UnityEngine;

namespace Torrobex.Lantevia 
{
	// Codes are contracts with server
	public enum ResponseType {
		/// <summary>
		/// Success is zero, so an unset ResponseType, default(ResponseType), reads as Success
		/// rather than Error.
		/// </summary>
		Success						= 0,
		SuccessNeedRestart			= 1,		
		Error						= 2,
		SessionInvalid				= 3,
		AccessTokenInvalid			= 4,
		GatewayTimeout				= 5,		
		ServerMaintenance			= 6,
		IncompatibleVersion			= 7,
		AlreadyExists				= 8,
		NotSubscribed				= 9,
		InsufficientLoad			= 10,
		InvalidGameData				= 11,
		BoxRealPrize				= 12,
		BoxVirtualPrize				= 13,
		BoxVirtualPrizeAndRestart	= 14,		
		InvalidVCode				= 15,
		TelcoNotSupported			= 16,
		TrialStart					= 17,
		TrialOngoing				= 18,
		RedeemSuccess				= 19,
		RedeemInvalidTelco			= 20,
		RedeemInvalidCode			= 21,
		RedeemInvalidParam			= 22,
		RedeemPromoExpired			= 23,		
		InAppSubSuccess				= 24,
		InAppSubFail				= 25,
		FacebookIDInvalid			= 26,
	}
}
