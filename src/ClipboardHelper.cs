/*
 * Reads and writes the system clipboard through Unity's static GUIUtility.systemCopyBuffer
 * property. The property is looked up by reflection once and then cached in a static field.
 */
using UnityEngine;
using System;
using System.Reflection;
 
public class ClipboardHelper
{
    private static PropertyInfo m_systemCopyBufferProperty = null;
 
    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            // Only a public static property matches. If none is found, the field stays null, so
            // every later access repeats the lookup and throws.
            m_systemCopyBufferProperty = typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Public | BindingFlags.Static);
 
            if (m_systemCopyBufferProperty == null)
                throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
        }
 
        return m_systemCopyBufferProperty;
    }

    public static string clipBoard
    {
        get { return (string)GetSystemCopyBufferProperty().GetValue(null, null); }  //get system clipboard
        set { GetSystemCopyBufferProperty().SetValue(null, value, null);}           //set system clipboard
    }
}
