/*
 * Serializable UnityEvent whose listeners receive a SocketInfo argument.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityEventSocket : UnityEvent<SocketInfo>  { }
