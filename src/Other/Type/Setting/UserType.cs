/*
 * Plain holder for a user's name, password, account type and expiry time.
 */
using System;

namespace MailSend.Other.Type.Setting
{
    public class UserType
    {
        public String Username { get; set; }

        public String Password { get; set; }

        public String Type { get; set; }

        public DateTime Expire { get; set; }
    }
}
