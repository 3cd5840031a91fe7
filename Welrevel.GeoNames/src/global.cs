global using Welrevel.GeoNames.Internal;
