/*
 * Holds the login fields: email, password and a returnSecureToken flag.
 */
using UnityEngine;

public class UserCredentials
{
    public string email, password;
    public bool returnSecureToken;
}
