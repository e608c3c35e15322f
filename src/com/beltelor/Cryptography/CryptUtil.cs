/*
 * Signature checks.
 */
using System;
using System.Security.Cryptography;

namespace com.beltelor.Cryptography {
  public static class CryptUtil {
    /// True if signature is data's RSA (2048 bit key) PKCS#1 v1.5 SHA1 signature under publicKey
    /// (an X.509 SubjectPublicKeyInfo, as Google Play gives it); false for anything else.
    public static bool VerifySignature_2048_Bit_PKCS1_v1_5(byte[] data, byte[] signature, byte[] publicKey) {
      try {
        using (var rsa = RSA.Create()) {
          rsa.ImportSubjectPublicKeyInfo(publicKey, out _);
          return rsa.KeySize == 2048
            && rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }
      }
      catch (CryptographicException) { return false; }
    }
  }
}
