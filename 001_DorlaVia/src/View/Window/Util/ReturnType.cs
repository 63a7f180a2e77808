/*
 * Kinds of return value: nothing, string, integer or bool.
 */
using System;
using strange.extensions.mediation.impl;
using DorlaVia.View.Window.Util;
using strange.extensions.context.api;

namespace DorlaVia.View.Window.Util
{
    public enum ReturnType {
        Nothing,
        String,
        Integer,
        Bool
    }
}
