// Stand-in for the Unity engine: plain declarations that other areas needed and that fit no file above.
