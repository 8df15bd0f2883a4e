/*
 * Lamp property snapshot that AbsoluteEquipmentFixer compares to spot duplicate lamps. Two
 * instances are equal when all nine properties match, and the hash combines the same nine, so
 * equal instances hash alike.
 */
namespace Structure.FixTools
{
  public class FixerLamp
  {
    public string Name { get; set; }
    public string Number { get; set; }
    public int LampType { get; set; }
    public int SpectrumId { get; set; }
    public string LightColor { get; set; }
    public string ColorTemperature { get; set; }
    public int Cri { get; set; }
    public double Power { get; set; }
    public double Flux { get; set; }

    protected bool Equals(FixerLamp other)
    {
      return string.Equals(Name, other.Name) && string.Equals(Number, other.Number) && LampType == other.LampType && SpectrumId == other.SpectrumId && string.Equals(LightColor, other.LightColor) && string.Equals(ColorTemperature, other.ColorTemperature) && Cri == other.Cri && Power.Equals(other.Power) && Flux.Equals(other.Flux);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Requires the exact same runtime type, so a subclass instance never equals a plain
      // FixerLamp.
      if (obj.GetType() != GetType()) return false;
      return Equals((FixerLamp) obj);
    }

    public static bool operator ==(FixerLamp left, FixerLamp right)
    {
      // The static object.Equals returns true for two nulls and false for one null before calling
      // the override.
      return Equals(left, right);
    }

    public static bool operator !=(FixerLamp left, FixerLamp right)
    {
      return !Equals(left, right);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Folds in each field with multiply-by-397 and XOR; null strings add 0. Because the
        // properties are settable, changing one after using an instance as a hash key changes its
        // hash.
        int hashCode = (Name != null ? Name.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (Number != null ? Number.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ LampType;
        hashCode = (hashCode*397) ^ SpectrumId;
        hashCode = (hashCode*397) ^ (LightColor != null ? LightColor.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ (ColorTemperature != null ? ColorTemperature.GetHashCode() : 0);
        hashCode = (hashCode*397) ^ Cri;
        hashCode = (hashCode*397) ^ Power.GetHashCode();
        hashCode = (hashCode*397) ^ Flux.GetHashCode();
        return hashCode;
      }
    }
  }
}
