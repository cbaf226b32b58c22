/*
 * Obsolete class holding only a private track record, which pairs a music entry with its source
 * and coroutines. Its Clear stops the source and drops every reference.
 */
using System;
using Scaffold;
using UnityEngine;
using Object = UnityEngine.Object;

[Obsolete]
public class JukeboxPlaylist
{
    private class PlaylistActiveTrack
    {
        public Music music;
        public AudioSource source;
        public Coroutine routine;
        public Coroutine silence;

        public void Clear()
        {
            this.music = null;
            this.source.Stop();
            this.source.clip = null;
            this.routine = null;
            this.silence = null;
        }
    }
}
