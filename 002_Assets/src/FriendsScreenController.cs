/*
 * Declares a screen controller that adds no members to PuppetBaseScreenController.
 */
using Assets.Scripts.Screens;
using UnityEngine;

public class FriendsScreenController : PuppetBaseScreenController {
}
