/*
 * Checks that UpperUnderscoreNamingConvention, set as AutoMapper's source naming convention, maps
 * members such as USER_NAME onto PascalCase UserName without per-member configuration.
 */
using AutoMapper;
using net.syreRa.Models.Mapping;

namespace Tests.Models
{
    public class UpperUnderscoreNamingConventionTests
    {
        public class Row
        {
            public string USER_NAME { get; set; }
            public int USER_ID { get; set; }
        }

        public class User
        {
            public string UserName { get; set; }
            public int UserId { get; set; }
        }

        [Fact]
        public void MapsUpperUnderscoreSourceOntoPascalCase()
        {
            var mapper = new MapperConfiguration(cfg =>
            {
                // Only the source side is changed. The destination keeps AutoMapper's default
                // PascalCase convention, which is what lets the split words match.
                cfg.SourceMemberNamingConvention = new UpperUnderscoreNamingConvention();
                cfg.CreateMap<Row, User>();
            }).CreateMapper();

            var user = mapper.Map<User>(new Row { USER_NAME = "alice", USER_ID = 7 });

            Assert.Equal(("alice", 7), (user.UserName, user.UserId));
        }
    }
}
