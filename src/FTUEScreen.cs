/*
 * Screen type that adds nothing to UI.Screen; all its behaviour is inherited.
 */
using Core.Utils;
using UnityEngine;
using ApolloServerObjects;

public class FTUEScreen : UI.Screen
{
}
