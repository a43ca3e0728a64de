// Stand-in for the maker's CommonRegister.Models: the product info, the registered user and the
// registration result types that the client's handlers take. The stand-in never produces a result.
namespace CommonRegister.Models
{
    public enum RegisterResult
    {
        Success
    }

    public class RegisterInfoModel
    {
    }

    public class ProductInfo
    {
    }

    public class UserInfoModel
    {
        public string email { get; set; }
    }
}
