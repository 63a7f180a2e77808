/*
 * Provider holder with no members of its own; lookup and lifetime come from AAdverts.
 */
using UnityEngine;

namespace DorlaVia.Adverts.MiniPlay
{
    public class MiniPlayAdverts : AAdverts
    {

    }
}
