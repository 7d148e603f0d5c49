/*
 * Holds a fixed bundle version string and platform string as static read-only values.
 */
using UnityEngine;

public static class CurrentBundleVersion {
    
    public static readonly string version = "2.0.11";
    public static readonly string platform = "android";

}
