/*
 * Empty class marked obsolete without error, so uses still build.
 */
using System;

[Obsolete]
public class JukeboxMusicPlayer
{
}
