/*
 * A string-keyed value store in which each key owns one sUnitValue that can hold an int and a
 * string side by side. sGameProperty uses it unchanged for game user properties.
 */
using System.Collections.Generic;

using UnityEngine;

public enum UvalueType
{
    vt_bool = 0 ,
    vt_int ,
    vt_float ,
    vt_string 
}

public class sUnitValue
{
    public UvalueType ValueType ;
    public int ValueInt ;
    public float ValueFloat ;
    public bool ValueBool ;
    public string ValueString;
    public int millTime;
}

public class sKVData
{
    
    public Dictionary<string , sUnitValue >  valueMap = new Dictionary<string ,sUnitValue>();


    public sKVData ()
	{
        valueMap.Clear();
    }

    /// <summary>
    /// Empty hooks for subclasses; the setters in this class don't call them.
    /// </summary>
    public virtual void OnUpdateIntValue(string _key , int _oldvalue ,int _newvalue ) 
    {
        
    }

    public virtual void OnUpdateStringValue(string _key, string _oldvalue,string _newvalue )
    {

    }

    /// <summary>
    /// Creates the entry on first use, and otherwise overwrites only ValueInt, so a string stored
    /// under the same key stays intact.
    /// </summary>
    public void SetIntValue(string _key, int _value )
    {
        sUnitValue _unit = null;
        if (!valueMap.ContainsKey(_key))
        {
            _unit = new sUnitValue();
            valueMap.Add( _key, _unit);
        }
        else
        {
            _unit = valueMap[_key];
        }
        _unit.ValueInt = _value ;
    }

    /// <summary>
    /// A missing key returns 0, which looks the same as a stored 0.
    /// </summary>
    public int GetIntValue(string _key)
    {
        if (valueMap.ContainsKey(_key))
        {
            return valueMap[_key].ValueInt;
        }
        return 0;
    }

    public void SetStringValue(string _key, string _value)
    {
        sUnitValue _unit = null;

        if (!valueMap.ContainsKey(_key))
        {
            _unit = new sUnitValue();
            valueMap.Add(_key, _unit);
        }
        else
        {
            _unit = valueMap[_key];
        }

        _unit.ValueString = _value;
    }

    public string GetStringValue(string _key)
    {
        if (valueMap.ContainsKey(_key))
        {           
            return valueMap[_key].ValueString;
        }
        return string.Empty;
    }

    /// <summary>
    /// Sets valueMap to null, so any later Get or Set throws a NullReferenceException; the object
    /// can't be reused after this.
    /// </summary>
    public void Clear()
    {
        valueMap.Clear();
        valueMap = null; 
    }           
}


/// 属性Key常重
public enum EK_PROPERTY
{
    EKP_NONE = -1,
	EKP_INTEGRAL = 0,
    EKP_UID,
}

/// 游戏用户属性
public class sGameProperty : sKVData
{

}
