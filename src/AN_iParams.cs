/*
 * Enumerations used by the plugin code, with no behaviour of their own. They cover permission and
 * activity-result states, camera capture type, button size and annotation, push service choice,
 * in-app product type, event and provider codes, and license-check results.
 */
using UnityEngine;


/// <summary>
/// The values match Android's own permission constants, granted 0 and denied -1, so a native
/// integer casts directly to this enum.
/// </summary>
public enum AN_PermissionState {
	PERMISSION_GRANTED = 0,
	PERMISSION_DENIED = -1
}

public enum AN_CameraCaptureType {
	Thumbnail,
	FullSizePhoto
}


public enum AN_PlusBtnSize {
	SIZE_SMALL,
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}

public enum AN_PlusBtnAnnotation {
	ANNOTATION_NONE,
	ANNOTATION_BUBBLE, 
	ANNOTATION_INLINE
}

public enum AN_PushNotificationService {
	Google,
	OneSignal,
	Parse
}

public enum AN_Bool {
	Yes,
	No
}

public enum AN_InAppType {
	Consumable,
	NonConsumable,
	Subscription
}


public enum AN_SoomlaEventType {
	SOOMLA_EVENT_STARTED = 1,
	SOOMLA_EVENT_FINISHED = 2,
	SOOMLA_EVENT_CNACELED = 3, 
	SOOMLA_EVENT_FAILED = 4 
}

public enum AN_SoomlaSocialProvider  {
	FACEBOOK = 1,
	TWITTER = 2,
	GOOGLE = 3,
	INSTAGRAM = 4
}



public enum AN_LicenseRequestResult {
	RESULT_LICENSED,
	RESULT_RETRY,
	RESULT_NOT_LICENSED,
	ERROR_CHECK_IN_PROGRESS,
	ERROR_INVALID_PACKAGE_NAME,
	ERROR_INVALID_PUBLIC_KEY,
	ERROR_MISSING_PERMISSION,
	ERROR_NON_MATCHING_UID,
	ERROR_NOT_MARKET_MANAGED,
	ERROR_UNKNOWN
}

/// <summary>
/// The explicit values match Android activity result codes, so RESULT_OK is -1 and a canceled
/// result is 0.
/// </summary>
public enum AdroidActivityResultCodes {
	RESULT_OK = -1,        
	RESULT_CANCELED = 0,        
	RESULT_FIRST_USER = 1
}
