/*
 * A button sign's text and sprite, plus an enabled flag that the constructor sets to false by
 * default.
 */
using System;
using UnityEngine;


[Serializable]
public struct SignData
{
    public bool isEnabled;
    public TextData text;
    public SpriteData signSprite;

    public SignData(TextData _text, SpriteData _signSprite, bool _enabled=false)
    {
        text = _text;
        signSprite =_signSprite;
        isEnabled = _enabled;
    }

}
