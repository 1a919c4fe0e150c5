/*
 * Supplies store product IDs read from the server game settings: one per ship type and one for
 * removing ads.
 */
using Core.Utils;
using Kanga.Market;
using System;

public class ApolloProducts : Products
{
    public enum Type
    {
        SHIP_ONE,
        SHIP_TWO
    }

    public static string GetShipProduct(Type type)
    {
        ApolloServerObjects.ApolloGameSettings.IAPProducts products = ApolloGameSettingsManager.Instance.GetGameSettings().iapProducts;
        switch (type)
        {
            case Type.SHIP_ONE: {return products.ship1ProductID; }
            case Type.SHIP_TWO: {return products.ship2ProductID; }
        }
        // Reached only for a Type value outside the two named members.
        return null;
    }

    public override string GetNoAdsProduct() {
        var gameSettings = ApolloGameSettingsManager.Instance.GetGameSettings();
        return gameSettings.iapProducts.noAdsProductID;
    }
}
