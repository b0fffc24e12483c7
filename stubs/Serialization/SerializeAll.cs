// Stand-in for Unity Serializer's [SerializeAll] marker: the class's private fields are saved too.
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class SerializeAllAttribute : Attribute { }
