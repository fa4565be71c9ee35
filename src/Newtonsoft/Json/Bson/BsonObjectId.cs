/*
 * Holds a BSON ObjectId as its raw bytes; the constructor rejects null and any array whose length
 * is not exactly 12.
 */
using System;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Bson
{
  public class BsonObjectId
  {
    public BsonObjectId(byte[] value)
    {
	  ValidationUtils.ArgumentNotNull(value, "value");
      if (value.Length != 12)
        throw new Exception("An ObjectId must be 12 bytes");

      Value = value;
    }

    public byte[] Value { get; private set; }
  }
}
