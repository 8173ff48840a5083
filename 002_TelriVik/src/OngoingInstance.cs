/*
 * Serializable record of an ongoing instance: its type, creation time and two secret strings.
 */
using System;

[Serializable]
public class OngoingInstance
{
    public string instanceSecret; 
    public string playerSecret;   
    public string instanceType;   
    public int createdTime;       
}
