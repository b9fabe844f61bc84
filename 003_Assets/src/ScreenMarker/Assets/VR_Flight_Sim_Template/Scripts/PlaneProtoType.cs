/*
 * Serializable record that names one plane prototype and holds references to its root, body, both
 * wings and three tail transforms.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlaneProtoType
{
    public string proto_type_name;
    public Transform proto_type_root;
    public Transform PlaneBody;
    public Transform LeftWing;
    public Transform RightWing;
    public Transform Tail_H_L;
    public Transform Tail_H_R;
    public Transform Tail_V;
}
