/*
 * Holds the version number as a single public string constant.
 */
using System;

public class AMMSettings
{
    public const String VERSION_NUMBER = "1.5";
}
