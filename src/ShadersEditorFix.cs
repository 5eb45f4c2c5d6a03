/*
 * Caches Shader.Find results by name in a static dictionary, so each name is searched once per
 * process.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShadersEditorFix
{
    static Dictionary<string, Shader> sz_ShaderLookup = new Dictionary<string, Shader>();

    public static Shader GetShader(string _shaderName)
    {
        Shader _shader;

        if (sz_ShaderLookup.ContainsKey(_shaderName))
        {
            _shader = sz_ShaderLookup[_shaderName];
        }
        else
        {
            _shader = Shader.Find(_shaderName);
            // A name that is not found is cached as null too, so later calls return null without
            // searching again.
            sz_ShaderLookup.Add(_shaderName, _shader);
        }

        return _shader;
    }
}
