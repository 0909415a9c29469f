/*
 * Plain data holder for a uid, phone number, password and verification code, all as strings.
 */
using UnityEngine;

public class EnterVerifyMsg {
    public string uid;
    public string phoone;
    public string password;
    public string verify;
}
