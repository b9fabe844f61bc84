/*
 * Holds one Verification string inside the VerificationCode class.
 */
using UnityEngine;


public class VerificationCode
{
    public string Verification;
}
