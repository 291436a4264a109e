public class Frame { [Xunit.Fact] public void Builds() { } }
