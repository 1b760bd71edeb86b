// Stand-in for Android Native's PermissionsManager and AN_ManifestPermission (device stand-in): a permission is granted when asked, and checks find it granted.
using UnityEngine;

public enum AN_ManifestPermission
{
    WRITE_EXTERNAL_STORAGE
}

public class PermissionsManager : SA_Singleton<PermissionsManager>
{
    public static bool IsPermissionGranted(AN_ManifestPermission permission)
    {
        return true;
    }

    public void RequestPermissions(AN_ManifestPermission[] permissions)
    {
        foreach (AN_ManifestPermission p in permissions)
            Debug.Log("Permission " + p + " granted");
    }
}
